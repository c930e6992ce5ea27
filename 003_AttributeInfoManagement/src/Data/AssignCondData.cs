/*
 * Maps between the OBJ_TYPE categories, the display names held in XmlData.TargetObjName and the
 * AutoCAD runtime classes behind each category. An AssignCondData row also carries a layer, a
 * wildcard flag and a list of target categories. GetRxCs is the single category-to-RXClass table.
 * GetTargetObj_ProSetDef reads class names from it, GetTargetObj_Filter and GetDxfNames_RxCs read
 * DXF names from it, and ConvToObjType_FromObjId searches it in reverse to classify an existing
 * object. The wildcard flag round-trips as text through SetIsWildcard and GetStrIsWildcard using
 * one marker string.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AttributeInfoManagement.Data
{
    public class AssignCondData
    {
        // field
        private static class Define
        {
            public const string strIsWildcard = "W";
        }
        /// <summary>
        /// Declaration order matters because ConvToObjType_FromObjId tests categories in this order
        /// and returns the first match. None comes last and is the result for anything that matches
        /// no category.
        /// </summary>
        public enum OBJ_TYPE
        {
            Solid3d = 0,
            BlockRef,
            Face3d,
            Surface,
            TinSurface,
            Polyline,
            Polyline3D,
            Point,
            Line,

            None
        }

        public bool IsWildcard { get; set; } = false;
        public string Lyr { get; set; } = "";
        public List<OBJ_TYPE> TargetObjs { get; set; } = null;
        public int RowNum = 0;

        // method

        public AssignCondData Copy()
        {
            // TargetObjs gets a new list, so adding or removing targets on the copy leaves the
            // source untouched. Its elements are enum values, so this is a full copy.
            return new AssignCondData()
            {
                IsWildcard = IsWildcard,
                Lyr = Lyr,
                TargetObjs = new List<OBJ_TYPE>(TargetObjs),
                RowNum = RowNum
            };
        }

        /// <summary>
        /// The return value reports whether the text was recognised, not the flag itself. Null or
        /// empty text clears the flag and returns true, and the exact marker (case-sensitive) sets
        /// it. Any other text clears the flag and returns false.
        /// </summary>
        public bool SetIsWildcard(string strVal)
        {
            if (string.IsNullOrEmpty(strVal))
            {
                IsWildcard = false;
                return true;
            }
            else if (strVal == Define.strIsWildcard)
            {
                IsWildcard = true;
                return true;
            }
            else
            {
                IsWildcard = false;
                return false;
            }
        }

        /// <summary>
        /// Compares against each configured name in turn and returns the first equal one, so if two
        /// names in XmlData were equal, the earlier category wins. Unknown text gives None. For
        /// example, a value equal to TargetObjName.Line fails eight checks and then returns Line.
        /// </summary>
        public static OBJ_TYPE ConvertObjType(XmlData xmlData, string strVal)
        {
            if (strVal == xmlData.TargetObjName.Solid3d)
            {
                return OBJ_TYPE.Solid3d;
            }
            else if (strVal == xmlData.TargetObjName.BlockRef)
            {
                return OBJ_TYPE.BlockRef;
            }
            else if (strVal == xmlData.TargetObjName.Face3d)
            {
                return OBJ_TYPE.Face3d;
            }
            else if (strVal == xmlData.TargetObjName.Surface)
            {
                return OBJ_TYPE.Surface;
            }
            else if (strVal == xmlData.TargetObjName.TinSurface)
            {
                return OBJ_TYPE.TinSurface;
            }
            else if (strVal == xmlData.TargetObjName.Polyline)
            {
                return OBJ_TYPE.Polyline;
            }
            else if (strVal == xmlData.TargetObjName.Polyline3D)
            {
                return OBJ_TYPE.Polyline3D;
            }
            else if (strVal == xmlData.TargetObjName.Point)
            {
                return OBJ_TYPE.Point;
            }
            else if (strVal == xmlData.TargetObjName.Line)
            {
                return OBJ_TYPE.Line;
            }
            else { return OBJ_TYPE.None; }
        }

        /// <summary>
        /// Reverse of the string overload. None and any undefined enum value give an empty string,
        /// which the string overload maps back to None unless some configured name is empty.
        /// </summary>
        public static string ConvertObjType(XmlData xmlData, OBJ_TYPE objType)
        {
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

        public static string[] GetTargetObj_ProSetDef(OBJ_TYPE objType)
        {
            // Uses RXClass.Name with one entry per class, so Surface yields six names and Polyline
            // yields two.
            return GetRxCs(objType).Select(r => r.Name).ToArray();
        }

        public static string[] GetTargetObj_Filter(OBJ_TYPE objType)
        {
            // Returns the same classes as GetTargetObj_ProSetDef, but as DXF names, the form
            // AutoCAD selection filters match on.
            return GetRxCs(objType).Select(r => r.DxfName).ToArray();
        }

        /// <summary>
        /// Names are appended in input order with no de-duplication, so a category listed twice
        /// contributes its names twice.
        /// </summary>
        public static List<string> GetDxfNames_RxCs(List<OBJ_TYPE> objTypes)
        {
            List<string> dxfNames = new List<string>();
            foreach (var objType in objTypes)
            {
                dxfNames.AddRange(GetTargetObj_Filter(objType));
            }
            return dxfNames;
        }

        /// <summary>
        /// Surface covers the base class plus five derived surface classes, and Polyline covers
        /// both lightweight and 2D polylines, so one category can match several runtime classes.
        /// None returns null rather than an empty array.
        /// </summary>
        private static RXClass[] GetRxCs(OBJ_TYPE objType)
        {
            switch (objType)
            {
                case OBJ_TYPE.Solid3d:
                    return new RXClass[] { RXObject.GetClass(typeof(Solid3d)) };
                case OBJ_TYPE.BlockRef:
                    return new RXClass[] { RXObject.GetClass(typeof(BlockReference)) };
                case OBJ_TYPE.Face3d:
                    return new RXClass[] { RXObject.GetClass(typeof(Face)) };
                case OBJ_TYPE.Surface:
                    return new RXClass[] {
                        RXObject.GetClass(typeof(Surface)),
                        RXObject.GetClass(typeof(SweptSurface)),
                        RXObject.GetClass(typeof(ExtrudedSurface)),
                        RXObject.GetClass(typeof(PlaneSurface)),
                        RXObject.GetClass(typeof(RevolvedSurface)),
                        RXObject.GetClass(typeof(LoftedSurface))
                    };
                case OBJ_TYPE.TinSurface:
                    // TinSurface comes from the Civil 3D assembly rather than the AutoCAD core
                    // one.
                    return new RXClass[] { RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.TinSurface)) };
                case OBJ_TYPE.Polyline:
                    return new RXClass[] { RXObject.GetClass(typeof(Polyline)), RXObject.GetClass(typeof(Polyline2d)) };
                case OBJ_TYPE.Polyline3D:
                    return new RXClass[] { RXObject.GetClass(typeof(Polyline3d)) };
                case OBJ_TYPE.Point:
                    return new RXClass[] { RXObject.GetClass(typeof(DBPoint)) };
                case OBJ_TYPE.Line:
                    return new RXClass[] { RXObject.GetClass(typeof(Line)) };
                default:
                    return null;
            }
        }

        public static OBJ_TYPE ConvToObjType_FromObjId(ObjectId objId)
        {
            // None is skipped because GetRxCs returns null for it. Matching compares the object's
            // exact class against the listed classes. For example, a Polyline2d entity fails the
            // first five categories and matches in Polyline. A class that is not listed gives
            // None.
            foreach (var objType in (OBJ_TYPE[])Enum.GetValues(typeof(OBJ_TYPE)))
            {
                if (objType == OBJ_TYPE.None) { continue; }
                else if (GetRxCs(objType).Contains(objId.ObjectClass)) { return objType; }
            }
            return OBJ_TYPE.None;
        }

        /// <summary>
        /// Inverse of SetIsWildcard: it returns the marker when the flag is set, and otherwise an
        /// empty string, which SetIsWildcard reads back as false.
        /// </summary>
        public string GetStrIsWildcard()
        {
            if (IsWildcard)
            {
                return Define.strIsWildcard;
            }
            else return "";
        }
    }
}
