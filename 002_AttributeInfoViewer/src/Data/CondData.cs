/*
 * Maps object kinds between three forms: the OBJ_TYPE enum, the per-kind names read from the XML
 * settings through xmlData.TargetObjName, and the fixed type-name strings reported by the model
 * database. The two ConvObjType overloads undo each other when the configured names are all
 * distinct, so a kind saved as text reads back as the same enum member. ConvNwObjTypeToObjType
 * folds several database names into one kind. Unmatched input becomes None, and None converts back
 * to an empty string.
 */
namespace AttributeInfoViewer.Data
{
    /// <summary>
    /// 条件データ格納クラス
    /// </summary>
    class CondData
    {
        /// <summary>
        /// 条件データ内の対象物体の種類
        /// </summary>
        public enum OBJ_TYPE
        {
            /// <summary>
            /// None is not a real object kind; both string-to-enum conversions below return it for
            /// any name they do not match.
            /// </summary>
            Solid3d,
            BlockRef,
            Face3d,
            Surface,
            TinSurface,
            Polyline,
            Polyline3D,
            Point,
            Line,
            None,
        }

        /// <summary>
        /// (文字列)条件データの物体の種類→(列挙型)物体の種類
        /// </summary>
        /// <param name="xmlData">XMLファイル取扱いクラス</param>
        /// <param name="strVal">文字列</param>
        /// <returns>列挙型</returns>
        public static OBJ_TYPE ConvObjType(XmlData xmlData, string strVal)
        {
            // Uses ordinal, case-sensitive == and tests kinds in declaration order, so if two
            // configured names were equal the earlier kind would win; for example, if Surface and
            // TinSurface shared one name, that name would always give Surface.
            if (strVal == xmlData.TargetObjName.Solid3d) return OBJ_TYPE.Solid3d;
            else if (strVal == xmlData.TargetObjName.BlockRef) return OBJ_TYPE.BlockRef;
            else if (strVal == xmlData.TargetObjName.Face3d) return OBJ_TYPE.Face3d;
            else if (strVal == xmlData.TargetObjName.Surface) return OBJ_TYPE.Surface;
            else if (strVal == xmlData.TargetObjName.TinSurface) return OBJ_TYPE.TinSurface;
            if (strVal == xmlData.TargetObjName.Polyline) return OBJ_TYPE.Polyline;
            else if (strVal == xmlData.TargetObjName.Polyline3D) return OBJ_TYPE.Polyline3D;
            else if (strVal == xmlData.TargetObjName.Point) return OBJ_TYPE.Point;
            else if (strVal == xmlData.TargetObjName.Line) return OBJ_TYPE.Line;
            else return OBJ_TYPE.None;
        }

        /// <summary>
        /// (列挙型)物体の種類→(文字列)条件データの物体の種類
        /// </summary>
        /// <param name="xmlData">XMLファイル取扱いクラス</param>
        /// <param name="objType">物体の種類</param>
        /// <returns>文字列</returns>
        public static string ConvObjType(XmlData xmlData, OBJ_TYPE objType)
        {
            // Reverse lookup of the configured name; None and any cast value outside the enum go
            // to default.
            switch (objType)
            {
                case OBJ_TYPE.Solid3d:
                    return xmlData.TargetObjName.Solid3d;
                case OBJ_TYPE.BlockRef:
                    return xmlData.TargetObjName.BlockRef;
                case OBJ_TYPE.Face3d:
                    return xmlData.TargetObjName.Face3d;
                case OBJ_TYPE.Surface:
                    return xmlData.TargetObjName.Surface;
                case OBJ_TYPE.TinSurface:
                    return xmlData.TargetObjName.TinSurface;
                case OBJ_TYPE.Polyline:
                    return xmlData.TargetObjName.Polyline;
                case OBJ_TYPE.Polyline3D:
                    return xmlData.TargetObjName.Polyline3D;
                case OBJ_TYPE.Point:
                    return xmlData.TargetObjName.Point;
                case OBJ_TYPE.Line:
                    return xmlData.TargetObjName.Line;
                default:
                    return "";
            }
        }

        /// <summary>
        /// (文字列)データベース内の物体の種類名→(列挙型)物体の種類
        /// </summary>
        /// <param name="strNwObjType">文字列</param>
        /// <returns>列挙型</returns>
        public static OBJ_TYPE ConvNwObjTypeToObjType(string strNwObjType)
        {
            // Exact, case-sensitive match on the database type name, with several names collapsing
            // to one kind: all six surface variants give Surface, while the Japanese polyline name
            // gives Polyline and upper-case POLYLINE gives Polyline3D, so those two stay distinct.
            switch (strNwObjType)
            {
                case "3D ソリッド":
                    return OBJ_TYPE.Solid3d;
                case "Insert":
                    return OBJ_TYPE.BlockRef;
                case "3Ｄ 面":
                case "3Ｄ 面セット":
                    return OBJ_TYPE.Face3d;
                case "SURFACE":
                case "SWEPTSURFACE":
                case "EXTRUDEDSURFACE":
                case "PLANESURFACE":
                case "REVOLVEDSURFACE":
                case "LOFTEDSURFACE":
                    return OBJ_TYPE.Surface;
                case "Tin Surface":
                    return OBJ_TYPE.TinSurface;
                case "ポリライン":
                    return OBJ_TYPE.Polyline;
                case "POLYLINE":
                    return OBJ_TYPE.Polyline3D;
                case "点":
                case "点セット":
                    return OBJ_TYPE.Point;
                case "線分":
                case "線分セット":
                    return OBJ_TYPE.Line;
                default:
                    return OBJ_TYPE.None;
            }
        }
    }

}
