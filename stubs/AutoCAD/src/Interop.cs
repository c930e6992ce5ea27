// Stand-in for AutoCAD's COM type library (Autodesk.AutoCAD.Interop.Common), as reached through
// DBObject.AcadObject: plain managed objects that read their values (area, surface type) from the entity.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Interop.Common
{
    /// <summary>
    /// ポリライン (LWPOLYLINE) の COM オブジェクト
    /// </summary>
    public class AcadLWPolyline
    {
        private readonly Polyline Entity;

        internal AcadLWPolyline(Polyline entity) { Entity = entity; }

        /// <summary>
        /// 面積(XY 平面上)
        /// </summary>
        public double Area => Entity.AreaXY();
    }

    /// <summary>
    /// 2D ポリライン (POLYLINE) の COM オブジェクト
    /// </summary>
    public class AcadPolyline
    {
        private readonly Polyline2d Entity;

        internal AcadPolyline(Polyline2d entity) { Entity = entity; }

        /// <summary>
        /// 面積(XY 平面上)
        /// </summary>
        public double Area => Entity.AreaXY();
    }

    /// <summary>
    /// サーフェスの COM オブジェクト
    /// </summary>
    public class AcadSurface
    {
        private readonly Surface Entity;

        internal AcadSurface(Surface entity) { Entity = entity; }

        public string SurfaceType => Entity.SurfaceType ?? Entity.GetRXClass().Name;
    }

    public class AcadExtrudedSurface : AcadSurface
    {
        internal AcadExtrudedSurface(Surface entity) : base(entity) { }
    }

    public class AcadLoftedSurface : AcadSurface
    {
        internal AcadLoftedSurface(Surface entity) : base(entity) { }
    }

    public class AcadPlaneSurface : AcadSurface
    {
        internal AcadPlaneSurface(Surface entity) : base(entity) { }
    }

    public class AcadRevolvedSurface : AcadSurface
    {
        internal AcadRevolvedSurface(Surface entity) : base(entity) { }
    }

    public class AcadSweptSurface : AcadSurface
    {
        internal AcadSweptSurface(Surface entity) : base(entity) { }
    }
}
