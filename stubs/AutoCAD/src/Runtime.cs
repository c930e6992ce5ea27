// Stand-in for AutoCAD (Autodesk.AutoCAD.Runtime): the attributes a plug-in marks its commands and its
// start-up class with, and the run-time classes (RXClass) that name each entity class and its DXF type.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// コマンドとして登録するメソッドを示す
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }

        /// <summary>
        /// コマンド名
        /// </summary>
        public string GlobalName { get; }
    }

    /// <summary>
    /// コマンドを持つクラスを示す(アセンブリに一つでもあれば、ホストはこれらのクラスだけを探す)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }

        public Type Type { get; }
    }

    /// <summary>
    /// 起動時に初期化するクラスを示す(null のときホストは IExtensionApplication を実装する型を探す)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }

        public Type Type { get; }
    }

    /// <summary>
    /// プラグインの初期化と終了
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>
    /// 実行時クラス情報：クラス名と DXF 名
    /// </summary>
    public sealed class RXClass
    {
        /// <summary>
        /// 型ごとのクラス(一つの型に一つのインスタンスなので、参照で比較できる)
        /// </summary>
        private static readonly Dictionary<Type, RXClass> Classes = new Dictionary<Type, RXClass>
        {
            [typeof(Line)] = new RXClass("AcDbLine", "LINE"),
            [typeof(Polyline)] = new RXClass("AcDbPolyline", "LWPOLYLINE"),
            [typeof(Polyline2d)] = new RXClass("AcDb2dPolyline", "POLYLINE"),
            [typeof(Polyline3d)] = new RXClass("AcDb3dPolyline", "POLYLINE"),
            [typeof(BlockReference)] = new RXClass("AcDbBlockReference", "INSERT"),
            [typeof(DBPoint)] = new RXClass("AcDbPoint", "POINT"),
            [typeof(Face)] = new RXClass("AcDbFace", "3DFACE"),
            [typeof(Solid3d)] = new RXClass("AcDb3dSolid", "3DSOLID"),
            [typeof(Surface)] = new RXClass("AcDbSurface", "SURFACE"),
            [typeof(ExtrudedSurface)] = new RXClass("AcDbExtrudedSurface", "EXTRUDEDSURFACE"),
            [typeof(LoftedSurface)] = new RXClass("AcDbLoftedSurface", "LOFTEDSURFACE"),
            [typeof(PlaneSurface)] = new RXClass("AcDbPlaneSurface", "PLANESURFACE"),
            [typeof(RevolvedSurface)] = new RXClass("AcDbRevolvedSurface", "REVOLVEDSURFACE"),
            [typeof(SweptSurface)] = new RXClass("AcDbSweptSurface", "SWEPTSURFACE"),
            [typeof(Civil.DatabaseServices.TinSurface)] = new RXClass("AeccDbSurfaceTin", "AECC_TIN_SURFACE"),
        };

        private RXClass(string name, string dxfName)
        {
            Name = name;
            DxfName = dxfName;
        }

        /// <summary>
        /// クラス名(プロパティセット定義の適用先に使う名前)
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// DXF 名(選択フィルタのグループコード 0 で比べる名前)
        /// </summary>
        public string DxfName { get; }

        /// <summary>
        /// A type missing from the table gets, in this stub, a class named after the bare .NET type
        /// name with an empty DXF name, cached so later calls return the same instance; AutoCAD
        /// instead reports its own registered class for such types, e.g. AcDbLayerTableRecord for a
        /// layer.
        /// </summary>
        internal static RXClass Of(Type type)
        {
            lock (Classes)
            {
                if (!Classes.TryGetValue(type, out RXClass rx))
                {
                    // 図形以外の型(レイヤ、プロパティセットなど)は型名だけを持つ
                    rx = new RXClass(type.Name, "");
                    Classes.Add(type, rx);
                }
                return rx;
            }
        }

        /// <summary>
        /// DXF 名(と POLYLINE のグループコード 70)から図形の型を得る。未対応の名前は null
        /// </summary>
        internal static Type EntityType(string dxfName, int flags)
        {
            // POLYLINE は 2D と 3D で同じ DXF 名なので、フラグのビット 8 (3D ポリライン) で分ける
            if (string.Equals(dxfName, "POLYLINE", StringComparison.OrdinalIgnoreCase))
                return (flags & 8) != 0 ? typeof(Polyline3d) : typeof(Polyline2d);
            lock (Classes)
            {
                foreach (KeyValuePair<Type, RXClass> pair in Classes)
                {
                    if (string.Equals(pair.Value.DxfName, dxfName, StringComparison.OrdinalIgnoreCase)) return pair.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// 図形のクラス名か
        /// </summary>
        internal static bool IsEntityClass(string name)
        {
            lock (Classes) return Classes.Values.Any(rx => rx.DxfName != "" && rx.Name == name);
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// 実行時クラス情報を持つオブジェクトの基底
    /// </summary>
    public abstract class RXObject
    {
        /// <summary>
        /// 型のクラス情報を得る
        /// </summary>
        public static RXClass GetClass(Type type) => RXClass.Of(type);

        /// <summary>
        /// このオブジェクトのクラス情報を得る
        /// </summary>
        public RXClass GetRXClass() => RXClass.Of(GetType());
    }
}
