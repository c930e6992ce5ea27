/*
 * Maps each template item's data type to a display label and back, and sorts each type into a
 * definition group. GetStrDataType turns a DATA_TYPE into a label. Simple types use fixed
 * constants, and coordinate components get labels built from the enum member's own name.
 * GetDataType reverses this: it first matches the fixed constants, then rebuilds the label for
 * each coordinate member and compares. SettingData fills an instance from three strings (name,
 * type label, key flag "1"/"0"), and DefType is worked out from DataType through the three static
 * group arrays on every read.
 */
using System;
using System.Linq;

namespace AttributeInfoViewer.Data
{
    public class TplData
    {
        /// <summary>
        /// Members from S3d_Bounds_Min_X onward are decoded by their names. The S3d/Surf prefix,
        /// the Min/Max and StartPoint/EndPoint parts and the final X/Y/Z letter each choose a piece
        /// of the label, so renaming a member changes both the label produced and the label
        /// accepted. Text is 0, and it is also the value GetDataType gives back when a label is not
        /// recognised.
        /// </summary>
        public enum DATA_TYPE
        {
            Text = 0,
            Num,
            ExternalRef,
            Folder,
            ObjId,
            ObjType,
            Hndl,
            Lyr,
            Clr,
            S3d_Bounds_Min_X,
            S3d_Bounds_Min_Y,
            S3d_Bounds_Min_Z,
            S3d_Bounds_Max_X,
            S3d_Bounds_Max_Y,
            S3d_Bounds_Max_Z,
            S3d_Volume,
            S3d_Centroid_X,
            S3d_Centroid_Y,
            S3d_Centroid_Z,
            BlkRef_Posi_X,
            BlkRef_Posi_Y,
            BlkRef_Posi_Z,
            BlkRef_Name,
            BlkRef_Rote,
            Surf_Bounds_Min_X,
            Surf_Bounds_Min_Y,
            Surf_Bounds_Min_Z,
            Surf_Bounds_Max_X,
            Surf_Bounds_Max_Y,
            Surf_Bounds_Max_Z,
            Surf_Type,
            Poly_Area,
            Poly_Length,
            Line_StartPoint_X,
            Line_StartPoint_Y,
            Line_StartPoint_Z,
            Line_EndPoint_X,
            Line_EndPoint_Y,
            Line_EndPoint_Z,
            Line_Length
        }
        /// <summary>
        /// Label constants and label builders shared by both conversion directions. The class is
        /// private to TplData, so outside code can reach these labels only through GetStrDataType.
        /// </summary>
        private static class Define
        {
            public static class DataType
            {
                /// <summary>
                /// Each public fixed label is also a case label in GetDataType. Built labels are
                /// only compared in its default branch, so a fixed label equal to a built one would
                /// shadow that coordinate member.
                /// </summary>
                public const string strText = "文字";
                public const string strNum = "数値";
                public const string strExternalRef = "外部参照";
                public const string strFolder = "フォルダー";
                public const string strObjId = "オブジェクト ID";
                public const string strObjType = "オブジェクト タイプ";
                public const string strHndl = "ハンドル";
                public const string strLyr = "レイヤ";
                public const string strClr = "色";

                /// <summary>
                /// The private pieces from here on are used only to assemble coordinate labels; the
                /// public constants are returned exactly as they are.
                /// </summary>
                private const string strDelimiter = "_";
                //3Dソリッド、サーフェス
                private const string strBounds = "境界ボックス";
                private const string strMaxPoint = "境界上部";
                private const string strMinPoint = "境界下部";
                private const string strX = "X";
                private const string strY = "Y";
                private const string strZ = "Z";
                public const string strVolume = "体積";
                private const string strCentroid = "図心";
                private const string strPosi = "位置";
                //ブロック参照
                public const string strBlkName = "名前";
                public const string strRote = "回転角度";
                //サーフェス
                public const string strSurfType = "サーフェスタイプ";
                //ポリライン、TINサーフェス
                public const string strArea = "面積";
                public const string strPolyLength = "長さ(周長)";
                //線
                private const string strStartPoint = "始点";
                private const string strEndPoint = "終点";
                public const string strLineLength = "長さ";

                /// <summary>
                /// Appends the axis letter taken from the end of the member's name to the given
                /// prefix. If the name does not end in X, Y or Z, the whole result is an empty
                /// string, prefix included. Example: CentroidProName(S3d_Centroid_Y) reaches here
                /// with strCentroid + " " and returns strCentroid + " Y".
                /// </summary>
                private static string AddXYZ(string strProName, TplData.DATA_TYPE dataType)
                {
                    string strDataName = System.Enum.GetName(typeof(DATA_TYPE), dataType);
                    if(strDataName.EndsWith(strX))
                    {
                        return strProName + strX;
                    }
                    else if(strDataName.EndsWith(strY))
                    {
                        return strProName + strY;
                    }
                    else if(strDataName.EndsWith(strZ))
                    {
                        return strProName + strZ;
                    }
                    else
                    {
                        return "";
                    }
                }
                /// <summary>
                /// Builds body + "_" + strBounds + "_" + min/max label + "_" + axis. The body comes
                /// from the S3d or Surf prefix. Example: Surf_Bounds_Max_Z gives the surface body
                /// label, "_", strBounds, "_", strMaxPoint, "_Z".
                /// </summary>
                public static string BoundsProName(TplData.DATA_TYPE dataType)
                {
                    string strPoint = "";
                    string strDataName = System.Enum.GetName(typeof(DATA_TYPE), dataType);
                    if(strDataName.StartsWith("S3d"))
                    {
                        strPoint = "3Dソリッド";
                    }
                    else if(strDataName.StartsWith("Surf"))
                    {
                        strPoint = "サーフェス";
                    }  
                    // The delimiters are added even when no body was chosen. Min is tested before
                    // Max, and a name containing neither gets no point label but keeps both
                    // delimiters.
                    strPoint += strDelimiter + strBounds + strDelimiter;
                    if (strDataName.Contains("Min"))
                    {
                        strPoint += strMinPoint ;
                    }
                    else if (strDataName.Contains("Max"))
                    {
                        strPoint += strMaxPoint;
                    }
                    return AddXYZ(strPoint +  strDelimiter, dataType);
                }
                /// <summary>
                /// Centroid and position labels put a space between the word and the axis letter,
                /// not the "_" used by bounds labels; e.g. BlkRef_Posi_X gives strPosi + " X".
                /// </summary>
                public static string CentroidProName(TplData.DATA_TYPE dataType)
                {
                    return AddXYZ(strCentroid + " ", dataType);
                }
                public static string PosiProName(TplData.DATA_TYPE dataType)
                {
                    return AddXYZ(strPosi + " ", dataType);
                }
                /// <summary>
                /// Picks the start or end label from the member name, then appends " " and the
                /// axis. A name with neither part yields just a space followed by the axis letter.
                /// </summary>
                public static string PointProName(TplData.DATA_TYPE dataType)
                {
                    string strPoint = "";
                    string strDataName = System.Enum.GetName(typeof(DATA_TYPE), dataType);
                    if (strDataName.Contains("StartPoint"))
                    {
                        strPoint = strStartPoint;
                    }
                    else if (strDataName.Contains("EndPoint"))
                    {
                        strPoint = strEndPoint;
                    }
                    return AddXYZ(strPoint + " ", dataType);
                }
            }
            /// <summary>
            /// Text form of the key flag. SettingData accepts only these two exact strings, and
            /// GetStrKeyFlag writes them.
            /// </summary>
            public static class KeyFlag
            {
                public const string strON = "1";
                public const string strOFF = "0";
            }
        }
        /// <summary>
        /// Returns the label for a data type: a fixed constant for a simple type, or a built label
        /// for a coordinate component. All 40 defined members have a case, so the empty-string
        /// default is reached only for a value cast from an integer outside the enum.
        /// </summary>
        public static string GetStrDataType(DATA_TYPE dataType)
        {
            switch(dataType)
            {
                case DATA_TYPE.Text:
                    return Define.DataType.strText;
                case DATA_TYPE.Num:
                    return Define.DataType.strNum;
                case DATA_TYPE.ExternalRef:
                    return Define.DataType.strExternalRef;
                case DATA_TYPE.Folder:
                    return Define.DataType.strFolder;
                case DATA_TYPE.ObjId:
                    return Define.DataType.strObjId;
                case DATA_TYPE.ObjType:
                    return Define.DataType.strObjType;
                case DATA_TYPE.Hndl:
                    return Define.DataType.strHndl;
                case DATA_TYPE.Lyr:
                    return Define.DataType.strLyr;
                case DATA_TYPE.Clr:
                    return Define.DataType.strClr;
                case DATA_TYPE.S3d_Bounds_Min_X:
                case DATA_TYPE.S3d_Bounds_Min_Y:
                case DATA_TYPE.S3d_Bounds_Min_Z:
                case DATA_TYPE.S3d_Bounds_Max_X:
                case DATA_TYPE.S3d_Bounds_Max_Y:
                case DATA_TYPE.S3d_Bounds_Max_Z:
                case DATA_TYPE.Surf_Bounds_Min_X:
                case DATA_TYPE.Surf_Bounds_Min_Y:
                case DATA_TYPE.Surf_Bounds_Min_Z:
                case DATA_TYPE.Surf_Bounds_Max_X:
                case DATA_TYPE.Surf_Bounds_Max_Y:
                case DATA_TYPE.Surf_Bounds_Max_Z:
                    return Define.DataType.BoundsProName(dataType);
                case DATA_TYPE.S3d_Volume:
                    return Define.DataType.strVolume;
                case DATA_TYPE.S3d_Centroid_X:
                case DATA_TYPE.S3d_Centroid_Y:
                case DATA_TYPE.S3d_Centroid_Z:
                    return Define.DataType.CentroidProName(dataType);
                case DATA_TYPE.BlkRef_Posi_X:
                case DATA_TYPE.BlkRef_Posi_Y:
                case DATA_TYPE.BlkRef_Posi_Z:
                    return Define.DataType.PosiProName(dataType);
                case DATA_TYPE.BlkRef_Name:
                    return Define.DataType.strBlkName;
                case DATA_TYPE.BlkRef_Rote:
                    return Define.DataType.strRote;
                case DATA_TYPE.Surf_Type:
                    return Define.DataType.strSurfType;
                case DATA_TYPE.Poly_Area:
                    return Define.DataType.strArea;
                case DATA_TYPE.Poly_Length:
                    return Define.DataType.strPolyLength;
                case DATA_TYPE.Line_Length:
                    return Define.DataType.strLineLength;
                case DATA_TYPE.Line_StartPoint_X:
                case DATA_TYPE.Line_StartPoint_Y:
                case DATA_TYPE.Line_StartPoint_Z:
                case DATA_TYPE.Line_EndPoint_X:
                case DATA_TYPE.Line_EndPoint_Y:
                case DATA_TYPE.Line_EndPoint_Z:
                    return Define.DataType.PointProName(dataType);
                default:
                    return "";
            }
        }
        /// <summary>
        /// Label of this instance's current DataType, using the static mapping.
        /// </summary>
        public string GetStrDataType()
        {
            return GetStrDataType(this.DataType);
        }
        /// <summary>
        /// Parses a label into a data type and reports whether it was recognised. Fixed labels
        /// match in the switch. Any other string, null included, goes to the default branch, which
        /// rebuilds the labels of the bounds, centroid, position and line point groups in that
        /// order and compares them by exact, case-sensitive equality. Example: strCentroid + " Z"
        /// misses every fixed case and the bounds group, then matches S3d_Centroid_Z.
        /// </summary>
        private static bool GetDataType(string strDataType, out DATA_TYPE dataType)
        {
            // The out value has to be set on every path; it stays Text unless a match is found.
            dataType = DATA_TYPE.Text;
            switch (strDataType)
            {
                case Define.DataType.strText:
                    dataType = DATA_TYPE.Text;
                    break;
                case Define.DataType.strNum:
                    dataType = DATA_TYPE.Num;
                    break;
                case Define.DataType.strExternalRef:
                    dataType = DATA_TYPE.ExternalRef;
                    break;
                case Define.DataType.strFolder:
                    dataType = DATA_TYPE.Folder;
                    break;
                case Define.DataType.strObjId:
                    dataType = DATA_TYPE.ObjId;
                    break;
                case Define.DataType.strObjType:
                    dataType = DATA_TYPE.ObjType;
                    break;
                case Define.DataType.strHndl:
                    dataType = DATA_TYPE.Hndl;
                    break;
                case Define.DataType.strLyr:
                    dataType = DATA_TYPE.Lyr;
                    break;
                case Define.DataType.strClr:
                    dataType = DATA_TYPE.Clr;
                    break;
                case Define.DataType.strVolume:
                    dataType = DATA_TYPE.S3d_Volume;
                    break;
                case Define.DataType.strBlkName:
                    dataType = DATA_TYPE.BlkRef_Name;
                    break;
                case Define.DataType.strRote:
                    dataType = DATA_TYPE.BlkRef_Rote;
                    break;
                case Define.DataType.strSurfType:
                    dataType = DATA_TYPE.Surf_Type;
                    break;
                case Define.DataType.strArea:
                    dataType = DATA_TYPE.Poly_Area;
                    break;
                case Define.DataType.strPolyLength:
                    dataType = DATA_TYPE.Poly_Length;
                    break;
                case Define.DataType.strLineLength:
                    dataType = DATA_TYPE.Line_Length;
                    break;
                default:
                    bool bFound = false;
                    // Only the coordinate members whose labels are built need to be listed here;
                    // all other members were handled by the fixed cases above.
                    DATA_TYPE[] dataTypeArrBounds = {
                        DATA_TYPE.S3d_Bounds_Min_X,
                        DATA_TYPE.S3d_Bounds_Min_Y,
                        DATA_TYPE.S3d_Bounds_Min_Z,
                        DATA_TYPE.S3d_Bounds_Max_X,
                        DATA_TYPE.S3d_Bounds_Max_Y,
                        DATA_TYPE.S3d_Bounds_Max_Z,
                        DATA_TYPE.Surf_Bounds_Min_X,
                        DATA_TYPE.Surf_Bounds_Min_Y,
                        DATA_TYPE.Surf_Bounds_Min_Z,
                        DATA_TYPE.Surf_Bounds_Max_X,
                        DATA_TYPE.Surf_Bounds_Max_Y,
                        DATA_TYPE.Surf_Bounds_Max_Z
                    };
                    foreach (DATA_TYPE dt in dataTypeArrBounds)
                    {
                        if (strDataType == Define.DataType.BoundsProName(dt))
                        {
                            dataType = dt;
                            bFound = true;
                            break;
                        }
                    }
                    // Each later group is tried only while no earlier group has matched, so the
                    // first matching member wins.
                    if (!bFound)
                    {
                        DATA_TYPE[] dataTypeArrCentroid = {
                            DATA_TYPE.S3d_Centroid_X,
                            DATA_TYPE.S3d_Centroid_Y,
                            DATA_TYPE.S3d_Centroid_Z
                        };
                        foreach (DATA_TYPE dt in dataTypeArrCentroid)
                        {
                            if (strDataType == Define.DataType.CentroidProName(dt))
                            {
                                dataType = dt;
                                bFound = true;
                                break;
                            }
                        }
                        if (!bFound)
                        {
                            DATA_TYPE[] dataTypeArrPosi = {
                                DATA_TYPE.BlkRef_Posi_X,
                                DATA_TYPE.BlkRef_Posi_Y,
                                DATA_TYPE.BlkRef_Posi_Z
                            };
                            foreach (DATA_TYPE dt in dataTypeArrPosi)
                            {
                                if (strDataType == Define.DataType.PosiProName(dt))
                                {
                                    dataType = dt;
                                    bFound = true;
                                    break;
                                }
                            }
                            if (!bFound)
                            {
                                DATA_TYPE[] dataTypeArrPoint = {
                                    DATA_TYPE.Line_StartPoint_X,
                                    DATA_TYPE.Line_StartPoint_Y,
                                    DATA_TYPE.Line_StartPoint_Z,
                                    DATA_TYPE.Line_EndPoint_X,
                                    DATA_TYPE.Line_EndPoint_Y,
                                    DATA_TYPE.Line_EndPoint_Z
                                };
                                foreach (DATA_TYPE dt in dataTypeArrPoint)
                                {
                                    if (strDataType == Define.DataType.PointProName(dt))
                                    {
                                        dataType = dt;
                                        bFound = true;
                                        break;
                                    }
                                }
                                // This is the only path that reports an unrecognised label; the
                                // out value is still Text at this point.
                                if (!bFound)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    break;
            }

            return true;
        }
        /// <summary>
        /// Drops the success flag, so an unrecognised or null label comes back as Text and looks
        /// the same as a real Text label. Callers that must reject bad labels need the private
        /// form, which SettingData uses.
        /// </summary>
        public static DATA_TYPE GetDataType(string strDataType)
        {
            DATA_TYPE dataType;
            GetDataType(strDataType, out dataType);
            return dataType;
        }
        /// <summary>
        /// Set only through SettingData, after newline removal and a blank check.
        /// </summary>
        public string ProName { get; private set; } = "";
        public DATA_TYPE DataType { get; set; }
        public enum DEF_TYPE
        {
            Manual = 0,
            Automatic = 1,
            Custom = 2,
            Formula = 3
        }
        /// <summary>
        /// Computed on every read, so assigning DataType changes DefType as well.
        /// </summary>
        public DEF_TYPE DefType { get { return GetProDefType(DataType);}}
        /// <summary>
        /// Set only by SettingData, from "1" or "0".
        /// </summary>
        public bool KeyFlag { get; private set; }
        public bool HasClrIdx { get; set; }
        public TplData() { }
        /// <summary>
        /// A separate item with the same values, for a set that must not share its template's item.
        /// </summary>
        public TplData Copy() { return (TplData)MemberwiseClone(); }
        /// <summary>
        /// Fills the item from three text fields and returns false at the first invalid one: a name
        /// that is blank after newline removal, an unknown type label, or a key flag other than "1"
        /// or "0". Fields are assigned as each check passes and are not rolled back. After a false
        /// return, ProName may already hold the new name, and DataType the new type if the key flag
        /// was what failed.
        /// </summary>
        public bool SettingData(string strProName, string strDataType, string strKeyFlag)
        {
            // Newlines are removed before the blank check, so the check applies to the cleaned
            // text, and that text is what gets stored.
            strProName = Common.RemoveNewLine(strProName);
            if(string.IsNullOrWhiteSpace(strProName))
            {
                return false;
            }
            this.ProName = strProName;

            DATA_TYPE dataType;
            if(!GetDataType(strDataType, out dataType))
            {
                return false;
            }
            this.DataType = dataType;

            // Exact match only: " 1", "true" or an empty string all lead to false.
            switch(strKeyFlag)
            {
                case TplData.Define.KeyFlag.strON:
                    this.KeyFlag = true;
                    break;
                case TplData.Define.KeyFlag.strOFF:
                    this.KeyFlag = false;
                    break;
                default:
                    return false;
            }
            return true;
        }
        public string GetStrKeyFlag()
        {
            return GetStrKeyFlag(KeyFlag);
        }
        /// <summary>
        /// Inverse of the key flag parsing in SettingData, so a value written here reads back as
        /// the same bool.
        /// </summary>
        public static string GetStrKeyFlag(bool bKeyFlag)
        {
            if (bKeyFlag)return Define.KeyFlag.strON;
            return Define.KeyFlag.strOFF;
        }
        /// <summary>
        /// The three groups do not overlap and together hold all 40 DATA_TYPE members (4, 5 and
        /// 31). GetProDefType relies on this to place each defined member in exactly one group.
        /// </summary>
        public static DATA_TYPE[] DataTypes_Manual { get; } = { DATA_TYPE.Text, DATA_TYPE.Num, DATA_TYPE.ExternalRef, DATA_TYPE.Folder };
        public static DATA_TYPE[] DataTypes_Automatic { get; } = { DATA_TYPE.ObjId, DATA_TYPE.ObjType, DATA_TYPE.Hndl, DATA_TYPE.Lyr, DATA_TYPE.Clr };
        public static DATA_TYPE[] DataTypes_Custom { get; } = {
            DATA_TYPE.S3d_Bounds_Min_X,
            DATA_TYPE.S3d_Bounds_Min_Y,
            DATA_TYPE.S3d_Bounds_Min_Z,
            DATA_TYPE.S3d_Bounds_Max_X,
            DATA_TYPE.S3d_Bounds_Max_Y,
            DATA_TYPE.S3d_Bounds_Max_Z,
            DATA_TYPE.S3d_Volume,
            DATA_TYPE.S3d_Centroid_X,
            DATA_TYPE.S3d_Centroid_Y,
            DATA_TYPE.S3d_Centroid_Z,
            DATA_TYPE.BlkRef_Posi_X,
            DATA_TYPE.BlkRef_Posi_Y,
            DATA_TYPE.BlkRef_Posi_Z,
            DATA_TYPE.BlkRef_Name,
            DATA_TYPE.BlkRef_Rote,
            DATA_TYPE.Surf_Bounds_Min_X,
            DATA_TYPE.Surf_Bounds_Min_Y,
            DATA_TYPE.Surf_Bounds_Min_Z,
            DATA_TYPE.Surf_Bounds_Max_X,
            DATA_TYPE.Surf_Bounds_Max_Y,
            DATA_TYPE.Surf_Bounds_Max_Z,
            DATA_TYPE.Surf_Type,
            DATA_TYPE.Poly_Area,
            DATA_TYPE.Poly_Length,
            DATA_TYPE.Line_StartPoint_X,
            DATA_TYPE.Line_StartPoint_Y,
            DATA_TYPE.Line_StartPoint_Z,
            DATA_TYPE.Line_EndPoint_X,
            DATA_TYPE.Line_EndPoint_Y,
            DATA_TYPE.Line_EndPoint_Z,
            DATA_TYPE.Line_Length
        };
        
        /// <summary>
        /// Classifies a data type by searching the group arrays in order. A value in none of them,
        /// such as an undefined cast value, falls back to Manual; no path here returns Formula.
        /// </summary>
        public static DEF_TYPE GetProDefType(DATA_TYPE dataType)
        {
            if(DataTypes_Manual.Contains( dataType )){return DEF_TYPE.Manual;}
            if(DataTypes_Automatic.Contains( dataType )){return DEF_TYPE.Automatic;}
            if(DataTypes_Custom.Contains( dataType )){return DEF_TYPE.Custom;}
            return DEF_TYPE.Manual;
        }
    }
}
