// Stand-in for AutoCAD and Civil 3D (Autodesk.AutoCAD.DatabaseServices, Autodesk.Civil.DatabaseServices):
// the entity classes of a drawing. Each holds its layer and the points that define it, and works out the
// values the plug-in reads from them: bounds, length and area (straight segments), a box solid's volume
// and centroid, a block reference's position and rotation, the intersections of two curves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// 図形の基底
    /// </summary>
    public abstract class Entity : DBObject
    {
        /// <summary>
        /// 図面ファイルから読んだ要素(保存するときは、その属性をそのまま書き戻す)
        /// </summary>
        internal XElement Source;

        /// <summary>
        /// 図形を決める点(範囲はこれらの最小・最大)
        /// </summary>
        internal List<Point3d> Points = new List<Point3d>();

        /// <summary>
        /// 色(自動プロパティ「色」の値)
        /// </summary>
        internal string ColorName = "BYLAYER";

        public string Layer { get; internal set; }

        /// <summary>
        /// 表示するか
        /// </summary>
        public bool Visible
        {
            get => bVisible;
            set
            {
                bool bOld = bVisible;
                bVisible = value;
                Db?.Undoable(() => bVisible = bOld);
            }
        }

        private bool bVisible = true;

        /// <summary>
        /// 範囲(点のない図形は null)
        /// </summary>
        public Extents3d? Bounds
        {
            get
            {
                if (Points.Count == 0) return null;
                return new Extents3d(
                    new Point3d(Points.Min(p => p.X), Points.Min(p => p.Y), Points.Min(p => p.Z)),
                    new Point3d(Points.Max(p => p.X), Points.Max(p => p.Y), Points.Max(p => p.Z)));
            }
        }

        /// <summary>
        /// 選択フィルタが比べる DXF グループの値(0 = 型、8 = レイヤ)。持たないグループは null
        /// </summary>
        internal virtual object DxfValue(int code)
        {
            switch (code)
            {
                case 0: return GetRXClass().DxfName;
                case 8: return Layer;
                // Any other group gives null here, and Curve adds only 70, so a filter on a group
                // such as 62 (color) matches nothing; AutoCAD compares the entity's actual value
                // for that group.
                default: return null;
            }
        }

        /// <summary>
        /// ロックされたレイヤ上の図形への書き込みを拒む
        /// </summary>
        internal void CheckWritable()
        {
            // This stub throws InvalidOperationException, whereas AutoCAD raises its own
            // Autodesk.AutoCAD.Runtime.Exception with the eOnLockedLayer status when such an
            // entity is opened for write.
            if (Db != null && Db.GetLayer(Layer).IsLocked)
                throw new InvalidOperationException("eOnLockedLayer: " + Layer);
        }
    }

    /// <summary>
    /// 曲線(点を直線で結んだもの)
    /// </summary>
    public abstract class Curve : Entity
    {
        /// <summary>
        /// DXF グループ 70 のフラグ(ポリライン：1 = 閉じている、8 = 3D ポリライン)
        /// </summary>
        internal int Flags;

        internal bool Closed => (Flags & 1) != 0;

        public Point3d StartPoint => Points[0];

        public Point3d EndPoint => Closed ? Points[0] : Points[Points.Count - 1];

        /// <summary>
        /// 長さ(閉じていれば閉じる辺を含む)
        /// </summary>
        public double Length => Segments().Sum(s => s.a.DistanceTo(s.b));

        internal IEnumerable<(Point3d a, Point3d b)> Segments()
        {
            for (int i = 0; i + 1 < Points.Count; i++) yield return (Points[i], Points[i + 1]);
            if (Closed && Points.Count > 2) yield return (Points[Points.Count - 1], Points[0]);
        }

        internal override object DxfValue(int code) => code == 70 && !(this is Line) ? Flags : base.DxfValue(code);

        /// <summary>
        /// XY 平面に投影した面積(開いていれば始点と終点を結んで数える)
        /// </summary>
        internal double AreaXY()
        {
            double dSum = 0;
            for (int i = 0; i < Points.Count; i++)
            {
                Point3d p = Points[i], q = Points[(i + 1) % Points.Count];
                dSum += p.X * q.Y - q.X * p.Y;
            }
            return Math.Abs(dSum) / 2;
        }

        /// <summary>
        /// もう一つの曲線との交点を points に加える
        /// </summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            // The intersectType argument and both markers are ignored, and a non-curve argument
            // adds nothing; only points on both segments are returned, as with
            // Intersect.OnBothOperands, whereas AutoCAD's Extend options also intersect the
            // extended curves.
            if (!(entityPointer is Curve other)) return;
            foreach (var s in Segments())
            {
                foreach (var t in other.Segments())
                {
                    foreach (Point3d p in Cross(s, t))
                    {
                        if (!points.Contains(p)) points.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// 二つの線分の共有点(交わる点、または重なる部分の端点)
        /// </summary>
        private static IEnumerable<Point3d> Cross((Point3d a, Point3d b) s, (Point3d a, Point3d b) t)
        {
            const double dTol = 1e-9;
            double[] d1 = Sub(s.b, s.a), d2 = Sub(t.b, t.a), r = Sub(s.a, t.a);
            double a11 = Dot(d1, d1), a22 = Dot(d2, d2), a12 = Dot(d1, d2), b1 = Dot(d1, r), b2 = Dot(d2, r);
            double dDenom = a11 * a22 - a12 * a12;
            if (Math.Abs(dDenom) <= dTol * a11 * a22)
            {
                // 平行：相手の線分上にある端点が共有点
                foreach (Point3d p in new[] { s.a, s.b }.Where(p => OnSegment(p, t))) yield return p;
                foreach (Point3d p in new[] { t.a, t.b }.Where(p => OnSegment(p, s))) yield return p;
                yield break;
            }
            double u = (a12 * b2 - a22 * b1) / dDenom, v = (a11 * b2 - a12 * b1) / dDenom;
            if (u < -dTol || u > 1 + dTol || v < -dTol || v > 1 + dTol) yield break;
            Point3d pS = At(s.a, d1, u), pT = At(t.a, d2, v);
            if (pS.DistanceTo(pT) <= dTol * (1 + Math.Sqrt(a11 + a22))) yield return pS;
        }

        private static bool OnSegment(Point3d p, (Point3d a, Point3d b) s)
            => Math.Abs(p.DistanceTo(s.a) + p.DistanceTo(s.b) - s.a.DistanceTo(s.b)) <= 1e-9 * (1 + s.a.DistanceTo(s.b));

        private static double[] Sub(Point3d p, Point3d q) => new[] { p.X - q.X, p.Y - q.Y, p.Z - q.Z };

        private static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];

        private static Point3d At(Point3d p, double[] d, double k) => new Point3d(p.X + d[0] * k, p.Y + d[1] * k, p.Z + d[2] * k);
    }

    /// <summary>
    /// 線分 (LINE)
    /// </summary>
    public class Line : Curve
    {
        internal Line() { }
    }

    /// <summary>
    /// ポリライン (LWPOLYLINE)
    /// </summary>
    public class Polyline : Curve
    {
        internal override object CreateAcadObject() => new AcadLWPolyline(this);
    }

    /// <summary>
    /// 2D ポリライン (POLYLINE、フラグ 8 なし)
    /// </summary>
    public class Polyline2d : Curve
    {
        internal override object CreateAcadObject() => new AcadPolyline(this);
    }

    /// <summary>
    /// 3D ポリライン (POLYLINE、フラグ 8)
    /// </summary>
    public class Polyline3d : Curve
    {
        /// <summary>
        /// 点を結んだ面の法線(長さは面積の 2 倍)
        /// </summary>
        private double[] Normal()
        {
            double[] n = new double[3];
            for (int i = 0; i < Points.Count; i++)
            {
                Point3d p = Points[i], q = Points[(i + 1) % Points.Count];
                n[0] += (p.Y - q.Y) * (p.Z + q.Z);
                n[1] += (p.Z - q.Z) * (p.X + q.X);
                n[2] += (p.X - q.X) * (p.Y + q.Y);
            }
            return n;
        }

        /// <summary>
        /// 面積(平面上にあるときに意味を持つ)
        /// </summary>
        public double Area
        {
            get
            {
                double[] n = Normal();
                return Math.Sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]) / 2;
            }
        }

        /// <summary>
        /// すべての点が一つの平面上にあるか
        /// </summary>
        public bool IsPlanar
        {
            get
            {
                double[] n = Normal();
                double dLen = Math.Sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]);
                // 面積のない点列は、一直線上(または一点)にあるので平面上にある
                if (dLen <= Point3d.Tolerance) return true;
                Point3d o = Points[0];
                return Points.All(p => Math.Abs(((p.X - o.X) * n[0] + (p.Y - o.Y) * n[1] + (p.Z - o.Z) * n[2]) / dLen) <= 1e-9);
            }
        }

        /// <summary>
        /// 辺ごとの線分に分解する
        /// </summary>
        public void Explode(DBObjectCollection entitySet)
        {
            // Each Line gets only the two points and the layer, whereas AutoCAD's exploded lines
            // also keep the polyline's other properties, such as color.
            foreach (var s in Segments()) entitySet.Items.Add(new Line { Points = { s.a, s.b }, Layer = Layer });
        }
    }

    /// <summary>
    /// ブロック参照 (INSERT)
    /// </summary>
    public class BlockReference : Entity
    {
        public string Name { get; internal set; }

        public Point3d Position { get; internal set; }

        /// <summary>
        /// 回転角度(ラジアン)
        /// </summary>
        public double Rotation { get; internal set; }
    }

    /// <summary>
    /// 点 (POINT)
    /// </summary>
    public class DBPoint : Entity
    {
    }

    /// <summary>
    /// 3D 面 (3DFACE)
    /// </summary>
    public class Face : Entity
    {
    }

    /// <summary>
    /// 3D ソリッド (3DSOLID)：範囲の直方体
    /// </summary>
    public class Solid3d : Entity
    {
        /// <summary>
        /// 体積と図心(範囲の直方体のもの)
        /// </summary>
        public Solid3dMassProperties MassProperties
        {
            get
            {
                Extents3d ext = Bounds.GetValueOrDefault();
                Point3d min = ext.MinPoint, max = ext.MaxPoint;
                // Volume and centroid are those of the bounding box, so they match AutoCAD's only
                // for an axis-aligned box; AutoCAD computes them from the solid's actual shape.
                return new Solid3dMassProperties(
                    (max.X - min.X) * (max.Y - min.Y) * (max.Z - min.Z),
                    new Point3d((min.X + max.X) / 2, (min.Y + max.Y) / 2, (min.Z + max.Z) / 2));
            }
        }
    }

    /// <summary>
    /// 3D ソリッドの体積と図心
    /// </summary>
    public struct Solid3dMassProperties
    {
        internal Solid3dMassProperties(double volume, Point3d centroid)
        {
            Volume = volume;
            Centroid = centroid;
        }

        public double Volume { get; }
        public Point3d Centroid { get; }
    }

    /// <summary>
    /// サーフェス (SURFACE)
    /// </summary>
    public class Surface : Entity
    {
        /// <summary>
        /// サーフェス タイプ(図面ファイルの SurfaceType、なければクラス名)
        /// </summary>
        internal string SurfaceType;

        internal override object CreateAcadObject() => new AcadSurface(this);
    }

    /// <summary>
    /// 押し出しサーフェス (EXTRUDEDSURFACE)
    /// </summary>
    public class ExtrudedSurface : Surface
    {
        internal override object CreateAcadObject() => new AcadExtrudedSurface(this);
    }

    /// <summary>
    /// ロフト サーフェス (LOFTEDSURFACE)
    /// </summary>
    public class LoftedSurface : Surface
    {
        internal override object CreateAcadObject() => new AcadLoftedSurface(this);
    }

    /// <summary>
    /// 平面サーフェス (PLANESURFACE)
    /// </summary>
    public class PlaneSurface : Surface
    {
        internal override object CreateAcadObject() => new AcadPlaneSurface(this);
    }

    /// <summary>
    /// 回転サーフェス (REVOLVEDSURFACE)
    /// </summary>
    public class RevolvedSurface : Surface
    {
        internal override object CreateAcadObject() => new AcadRevolvedSurface(this);
    }

    /// <summary>
    /// スイープ サーフェス (SWEPTSURFACE)
    /// </summary>
    public class SweptSurface : Surface
    {
        internal override object CreateAcadObject() => new AcadSweptSurface(this);
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>
    /// TIN サーフェス (AECC_TIN_SURFACE)
    /// </summary>
    public class TinSurface : Autodesk.AutoCAD.DatabaseServices.Entity
    {
    }
}
