using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AttributeInfoManagement.Data
{
    /// <summary>
    /// 管理シート用データ
    /// </summary>
    public class TplSheetData
    {
        /// <summary>
        /// データ種別
        /// </summary>
        public enum DATA_TYPE
        {
            Text,           //文字
            Num,            //数値
            ExternalRef,    //外部参照
            Folder,         //フォルダ
            ObjId,          //オブジェクト ID
            ObjType,        //オブジェクト タイプ
            Hndl,           //ハンドル
            Lyr,            //レイヤ
            Clr,            //色
            Bounds_Min_X,   //境界最小値（X）
            Bounds_Min_Y,   //境界最小値（Y）
            Bounds_Min_Z,   //境界最小値（Z）
            Bounds_Max_X,   //境界最大値（X）
            Bounds_Max_Y,   //境界最大値（Y）
            Bounds_Max_Z,   //境界最大値（Z）
            S3d_Bounds_Min_X,   //3d ソリッド 境界ボックス（最小値 X）
            S3d_Bounds_Min_Y,   //3d ソリッド 境界ボックス（最小値 Y）
            S3d_Bounds_Min_Z,   //3d ソリッド 境界ボックス（最小値 Z）
            S3d_Bounds_Max_X,   //3d ソリッド 境界ボックス（最大値 X）
            S3d_Bounds_Max_Y,   //3d ソリッド 境界ボックス（最大値 Y）
            S3d_Bounds_Max_Z,   //3d ソリッド 境界ボックス（最大値 Z）
            S3d_Volume,     //3d ソリッド 体積
            S3d_Centroid_X, //3d ソリッド 図心（X）
            S3d_Centroid_Y, //3d ソリッド 図心（Y）
            S3d_Centroid_Z, //3d ソリッド 図心（Z）
            BlkRef_Posi_X,  //ブロック参照 位置（X）
            BlkRef_Posi_Y,  //ブロック参照 位置（Y）
            BlkRef_Posi_Z,  //ブロック参照 位置（Z）
            BlkRef_Name,    //ブロック参照 名前
            BlkRef_Rote,    //ブロック参照 回転角度
            Surf_Bounds_Min_X,  //サーフェス 境界ボックス（最小値 X）
            Surf_Bounds_Min_Y,  //サーフェス 境界ボックス（最小値 Y）
            Surf_Bounds_Min_Z,  //サーフェス 境界ボックス（最小値 Z）
            Surf_Bounds_Max_X,  //サーフェス 境界ボックス（最大値 X）
            Surf_Bounds_Max_Y,  //サーフェス 境界ボックス（最大値 Y）
            Surf_Bounds_Max_Z,  //サーフェス 境界ボックス（最大値 Z）
            Surf_Type,      //サーフェス タイプ
            Poly_Area,      //ポリライン 面積
            Poly_Length,    //ポリライン 長さ（周長）
            Line_StartPoint_X,  //線 始点（X）
            Line_StartPoint_Y,  //線 始点（Y）
            Line_StartPoint_Z,  //線 始点（Z）
            Line_EndPoint_X,    //線 終点（X）
            Line_EndPoint_Y,    //線 終点（Y）
            Line_EndPoint_Z,    //線 終点（Z）
            Line_Length,    //線 長さ
        }
        /// <summary>
        /// データ種別
        /// </summary>
        public static DATA_TYPE[] DataTypes_Manual { get; } = new DATA_TYPE[]{
            DATA_TYPE.Text,         //文字
            DATA_TYPE.Num,          //数値
            DATA_TYPE.ExternalRef,  //外部参照
            DATA_TYPE.Folder,       //フォルダ
        };
        public static DATA_TYPE[] DataTypes_Automatic { get; } = new DATA_TYPE[]{
            DATA_TYPE.ObjId,        //オブジェクト ID
            DATA_TYPE.ObjType,      //オブジェクト タイプ
            DATA_TYPE.Hndl,         //ハンドル
            DATA_TYPE.Lyr,          //レイヤ
            DATA_TYPE.Clr,          //色
        };
        public static DATA_TYPE[] DataTypes_Custom { get; } = new DATA_TYPE[]{
            DATA_TYPE.Bounds_Min_X,     //境界最小値（X）
            DATA_TYPE.Bounds_Min_Y,     //境界最小値（Y）
            DATA_TYPE.Bounds_Min_Z,     //境界最小値（Z）
            DATA_TYPE.Bounds_Max_X,     //境界最大値（X）
            DATA_TYPE.Bounds_Max_Y,     //境界最大値（Y）
            DATA_TYPE.Bounds_Max_Z,     //境界最大値（Z）
            DATA_TYPE.S3d_Bounds_Min_X,     //3d ソリッド 境界ボックス（最小値 X）
            DATA_TYPE.S3d_Bounds_Min_Y,     //3d ソリッド 境界ボックス（最小値 Y）
            DATA_TYPE.S3d_Bounds_Min_Z,     //3d ソリッド 境界ボックス（最小値 Z）
            DATA_TYPE.S3d_Bounds_Max_X,     //3d ソリッド 境界ボックス（最大値 X）
            DATA_TYPE.S3d_Bounds_Max_Y,     //3d ソリッド 境界ボックス（最大値 Y）
            DATA_TYPE.S3d_Bounds_Max_Z,     //3d ソリッド 境界ボックス（最大値 Z）
            DATA_TYPE.S3d_Volume,       //3d ソリッド 体積
            DATA_TYPE.S3d_Centroid_X,   //3d ソリッド 図心（X）
            DATA_TYPE.S3d_Centroid_Y,   //3d ソリッド 図心（Y）
            DATA_TYPE.S3d_Centroid_Z,   //3d ソリッド 図心（Z）
            DATA_TYPE.BlkRef_Posi_X,    //ブロック参照 位置（X）
            DATA_TYPE.BlkRef_Posi_Y,    //ブロック参照 位置（Y）
            DATA_TYPE.BlkRef_Posi_Z,    //ブロック参照 位置（Z）
            DATA_TYPE.BlkRef_Name,      //ブロック参照 名前
            DATA_TYPE.BlkRef_Rote,      //ブロック参照 回転角度
            DATA_TYPE.Surf_Bounds_Min_X,    //サーフェス 境界ボックス（最小値 X）
            DATA_TYPE.Surf_Bounds_Min_Y,    //サーフェス 境界ボックス（最小値 Y）
            DATA_TYPE.Surf_Bounds_Min_Z,    //サーフェス 境界ボックス（最小値 Z）
            DATA_TYPE.Surf_Bounds_Max_X,    //サーフェス 境界ボックス（最大値 X）
            DATA_TYPE.Surf_Bounds_Max_Y,    //サーフェス 境界ボックス（最大値 Y）
            DATA_TYPE.Surf_Bounds_Max_Z,    //サーフェス 境界ボックス（最大値 Z）
            DATA_TYPE.Surf_Type,        //サーフェス タイプ
            DATA_TYPE.Poly_Area,        //ポリライン 面積
            DATA_TYPE.Poly_Length,      //ポリライン 長さ（周長）
            DATA_TYPE.Line_StartPoint_X,    //線 始点（X）
            DATA_TYPE.Line_StartPoint_Y,    //線 始点（Y）
            DATA_TYPE.Line_StartPoint_Z,    //線 始点（Z）
            DATA_TYPE.Line_EndPoint_X,      //線 終点（X）
            DATA_TYPE.Line_EndPoint_Y,      //線 終点（Y）
            DATA_TYPE.Line_EndPoint_Z,      //線 終点（Z）
            DATA_TYPE.Line_Length,      //線 長さ
        };
        /// <summary>
        /// プロパティ定義名
        /// </summary>
        private static class Define
        {
            /// <summary>
            /// データ種別
            /// </summary>
            public static class DataType
            {
                public const string strText = "文字";                   //文字
                public const string strNum = "数値";                    //数値
                public const string strExternalRef = "外部参照";        //外部参照
                public const string strFolder = "フォルダー";           //フォルダ

                public const string strObjId = "オブジェクト ID";       //オブジェクト ID
                public const string strObjType = "オブジェクト タイプ"; //オブジェクト タイプ
                public const string strHndl = "ハンドル";               //ハンドル
                public const string strLyr = "レイヤ";                  //レイヤ
                public const string strClr = "色";                      //色

                private const string strDelimiter = "_";                //区切り文字
                private const string strSpace = " ";                    //区切り文字（空白）
                private const string strS3d = "3Dソリッド";             //3Dソリッド
                private const string strSurf = "サーフェス";            //サーフェス
                private const string strBounds = "境界ボックス";        //境界ボックス
                private const string strMaxPoint = "境界上部";          //最大点
                private const string strMinPoint = "境界下部";          //最小点
                private const string strX = "X";
                private const string strY = "Y";
                private const string strZ = "Z";

                public const string strVolume = "体積";                 //体積
                private const string strCentroid = "図心";              //図心

                private const string strPosi = "位置";                  //位置

                public const string strBlkName = "名前";                //名前
                public const string strRote = "回転角度";               //回転角度

                public const string strSurfType = "サーフェスタイプ";   //サーフェスタイプ

                public const string strArea = "面積";                   //面積
                public const string strPolyLength = "長さ(周長)";       //長さ(周長)

                private const string strStartPoint = "始点";            //始点
                private const string strEndPoint = "終点";              //終点

                public const string strLineLength = "長さ";             //長さ

                /// <summary>
                /// XYZにデータ種別を付加する
                /// </summary>
                /// <param name="strProName">設定する文字列</param>
                /// <param name="dataType">データ種別</param>
                /// <returns>XYZにデータ種別を付加した文字列</returns>
                private static string AddXYZ(string strProName, DATA_TYPE dataType)
                {
                    // The label suffix comes from the enum member's name, not from a lookup table,
                    // so renaming a member changes the label it produces. A name that does not end
                    // in X, Y or Z gives an empty string, not the prefix alone.
                    var strDataType = Enum.GetName(typeof(DATA_TYPE), dataType);

                    // X is tested before Y and Z. Only the last character matters, so Bounds_Max_Y
                    // gives prefix + "Y".
                    if (strDataType.EndsWith(TplSheetData.Define.DataType.strX))
                        return strProName + TplSheetData.Define.DataType.strX;
                    else if (strDataType.EndsWith(TplSheetData.Define.DataType.strY))
                        return strProName + TplSheetData.Define.DataType.strY;
                    else if (strDataType.EndsWith(TplSheetData.Define.DataType.strZ))
                        return strProName + TplSheetData.Define.DataType.strZ;
                    else
                        return "";
                }
                /// <summary>
                /// 保持している文字列を境界ボックスの各値となる文字列に変換する
                /// </summary>
                /// <param name="dataType">データ種別</param>
                /// <returns>変換した文字列</returns>
                public static string BoundsProName(DATA_TYPE dataType)
                {
                    var strProName = "";

                    // Worked example: S3d_Bounds_Max_Y becomes "3Dソリッド_境界ボックス_境界上部_Y".
                    // Bounds_Min_X has no S3d or Surf prefix, so it becomes "境界ボックス_境界下部_X".
                    var strDataType = Enum.GetName(typeof(DATA_TYPE), dataType);
                    // The object prefix is read from the start of the enum name. Members without
                    // S3d or Surf get no object part in the label.
                    if (strDataType.StartsWith("S3d"))
                        strProName = strS3d + TplSheetData.Define.DataType.strDelimiter;
                    else if (strDataType.StartsWith("Surf"))
                        strProName = strSurf + TplSheetData.Define.DataType.strDelimiter;

                    strProName += strBounds + TplSheetData.Define.DataType.strDelimiter;

                    // Min is checked before Max. Each bounds member name contains only one of the
                    // two.
                    if (strDataType.Contains("Min"))
                        strProName += TplSheetData.Define.DataType.strMinPoint;
                    else if (strDataType.Contains("Max"))
                        strProName += TplSheetData.Define.DataType.strMaxPoint;

                    // Every bounds member ends in X, Y or Z, so AddXYZ always appends an axis here
                    // and never returns an empty string for the members passed in.
                    return AddXYZ(strProName + TplSheetData.Define.DataType.strDelimiter, dataType);
                }
                /// <summary>
                /// 保持している文字列を図心の各値となる文字列に変換する
                /// </summary>
                /// <param name="dataType">データ種別</param>
                /// <returns>変換した文字列</returns>
                public static string CentroidProName(DATA_TYPE dataType)
                {
                    // Worked example: S3d_Centroid_Z becomes "図心 Z", with a space rather than the
                    // underscore used for bounds labels.
                    return AddXYZ(strCentroid + TplSheetData.Define.DataType.strSpace, dataType);
                }
                /// <summary>
                /// 保持している文字列を位置の各値となる文字列に変換する
                /// </summary>
                /// <param name="dataType">データ種別</param>
                /// <returns>変換した文字列</returns>
                public static string PosiProName(DATA_TYPE dataType)
                {
                    // Worked example: BlkRef_Posi_X becomes "位置 X".
                    return AddXYZ(strPosi + TplSheetData.Define.DataType.strSpace, dataType);
                }
                /// <summary>
                /// 保持している文字列を線の各値となる文字列に変換する
                /// </summary>
                /// <param name="dataType">データ種別</param>
                /// <returns>変換した文字列</returns>
                public static string PointProName(DATA_TYPE dataType)
                {
                    var strProName = "";

                    var strDataType = Enum.GetName(typeof(DATA_TYPE), dataType);
                    // Worked example: Line_EndPoint_Y becomes "終点 Y". A name containing neither
                    // StartPoint nor EndPoint would give " Y", with a leading space.
                    if (strDataType.Contains("StartPoint"))
                        strProName = strStartPoint;
                    else if (strDataType.Contains("EndPoint"))
                        strProName = strEndPoint;

                    return AddXYZ(strProName + TplSheetData.Define.DataType.strSpace, dataType);
                }
            }
            /// <summary>
            /// 主キー識別フラグとして定義すべき値
            /// </summary>
            public static class KeyFlag
            {
                /// <summary>
                /// The sheet stores the key flag as the integer 1 or 0. GetStrKeyFlag writes these
                /// same values back, so a flag read and then written keeps the same text.
                /// </summary>
                public const int nTrue = 1;                 //TRUEの場合に「1」
                public const int nFalse = 0;                //FALSEの場合に「0」
            }
        }
        //インスタンス生成
        public TplSheetData()
        {
        }
        /// <summary>
        /// プロパティ定義の種類
        /// </summary>
        public enum DEF_TYPE
        {
            Manual,         //定義なし（手動）
            Automatic,      //定義なし（自動）
            Custom,         //カスタムプロパティ
            Formula,        //式
        }

        public DEF_TYPE DefType
        {
            get
            {
                // The definition kind is derived from DataType on every read and is not stored.
                // Changing DataType changes DefType at once.
                return GetProDefType(DataType);
            }
        }

        /// <summary>
        /// 対象オブジェクト種別一覧（データ種別）
        /// </summary>
        public List<AssignCondData.OBJ_TYPE> TargetObjTypes_DataType
        {
            get
            {
                // A new list is built on every read, so a caller can modify the result without
                // affecting other calls.
                return GetTargetObjTypes_CustomProDef(DataType);
            }
        }

        /// <summary>
        /// プロパティ名
        /// </summary>
        public string ProName { get; private set; }
        /// <summary>
        /// 情報行番号
        /// </summary>
        public string InfoHeader { get; set; } = "";
        /// <summary>
        /// 属性名
        /// </summary>
        public string AttrName { get { return attrName; } set { attrName = value; } }
        private string attrName = "";

        /// <summary>
        /// データタイプ
        /// </summary>
        public DATA_TYPE DataType { get; set; } = DATA_TYPE.Text;
        /// <summary>
        /// 主キー識別フラグ
        /// </summary>
        public bool KeyFlag { get; set; } = false;
        /// <summary>
        /// 相対パス
        /// </summary>
        public string RelPath { get; set; } = "";
        /// <summary>
        /// 拡張子
        /// </summary>
        public string Extension { get; set; } = "";
        /// <summary>
        /// 列番号
        /// </summary>
        public int ColNum { get; set; } = 0;
        /// <summary>
        /// 情報列番号
        /// </summary>
        public int InfoColNum { get; set; } = 0;

        /// <summary>
        /// 自分自身を複製する
        /// </summary>
        /// <returns>管理シート用データ</returns>
        public TplSheetData Copy()
        {
            // ProName and InfoColNum are not assigned here, so the copy keeps their default
            // values.
            var tplSheetData = new TplSheetData
            {
                InfoHeader = InfoHeader,
                AttrName = AttrName,
                DataType = DataType,
                KeyFlag = KeyFlag,
                RelPath = RelPath,
                Extension = Extension,
                ColNum = ColNum,
            };
            return tplSheetData;
        }

        /// <summary>
        /// 取得した各値を設定を行い、設定の結果を返す
        /// </summary>
        /// <param name="strAttrName">属性名</param>
        /// <param name="strDataType">データタイプ</param>
        /// <param name="strKeyFlag">主キー識別フラグ</param>
        /// <param name="strRelPath">相対パス</param>
        /// <param name="strExtension">拡張子</param>
        /// <param name="nColNum">列番号</param>
        /// <returns>設定の結果
        /// -1：失敗（全ての値の設定に失敗）
        ///  0：一部失敗（オプションの値の設定に失敗）
        ///  1：成功（全ての値の設定に成功）</returns>
        public int Setting(string strAttrName, string strDataType,
            string strKeyFlag, string strRelPath, string strExtension, int nColNum)
        {
            // bOption records whether at least one value was accepted. With nFail, it separates
            // partial success (0) from total failure (-1).
            bool bOption = false;
            int nFail = 0;

            //属性名が設定されているか？
            strAttrName = Common.RemoveNewLine(strAttrName);
            // Newlines are removed before the blank check, so an attribute name made only of line
            // breaks counts as missing. On failure the previous AttrName is kept.
            if (string.IsNullOrWhiteSpace(strAttrName))
                nFail++;
            else
            {
                this.AttrName = strAttrName;
                bOption = true;
            }

            //データ種別を設定し、設定に失敗した場合はフラグを立てる
            if (SetDataType(strDataType))
                bOption = true;
            else
                nFail++;

            //主キー識別フラグが開始行に設定されているか？
            int nKeyFlag;
            // The flag is parsed as an integer, so "01" is read as 1 and accepted. Any number
            // other than 1 or 0, or any non-number, counts as a failure and leaves KeyFlag
            // unchanged.
            if (string.IsNullOrWhiteSpace(strKeyFlag) || !int.TryParse(strKeyFlag, out nKeyFlag))
                nFail++;
            else if (nKeyFlag == Define.KeyFlag.nTrue)
            {
                this.KeyFlag = true;
                bOption = true;
            }
            else if (nKeyFlag == Define.KeyFlag.nFalse)
            {
                this.KeyFlag = false;
                bOption = true;
            }
            else
                nFail++;

            //相対パスが設定されているか？
            if (!string.IsNullOrWhiteSpace(strRelPath))
            {
                // A blank path or extension is not counted as a failure. The previous value is
                // kept, but a given value still counts toward partial success.
                this.RelPath = strRelPath;
                bOption = true;
            }
            //拡張子が設定されているか？
            if (!string.IsNullOrWhiteSpace(strExtension))
            {
                this.Extension = strExtension;
                bOption = true;
            }

            //列番号を設定する
            this.ColNum = nColNum;

            // Example: a blank attribute name with a valid type and key flag gives nFail 1 and
            // bOption true, so the result is 0. ColNum is set in every case, even when the result
            // is -1.
            if (nFail > 0)
            {
                if (bOption) return 0;           //一部失敗
                else return -1;                 //失敗
            }
            return 1;                           //成功
        }
        /// <summary>
        /// 引数の文字列をデータ種別に設定する
        /// </summary>
        /// <param name="strDataType">データ種別</param>
        /// <returns>true：設定できた、false：設定できなかった</returns>
        public bool SetDataType(string strDataType)
        {
            DATA_TYPE dataType;
            // On failure DataType is left unchanged. It is not reset to Text.
            if (!GetDataType(strDataType, out dataType)) return false;
            DataType = dataType;
            return true;
        }

        /// <summary>
        /// Dataタイプを文字列で取得する
        /// </summary>
        /// <returns>Dataタイプ文字列</returns>
        public string GetStrDataType()
        {
            return GetStrDataType(this.DataType);
        }
        /// <summary>
        /// データ種別を文字列に直す
        /// </summary>
        /// <param name="dataType">データ種別</param>
        /// <returns>文字列に直したデータ種別</returns>
        public static string GetStrDataType(DATA_TYPE dataType)
        {
            // Each label produced here must be one that GetDataType accepts, so that writing a
            // sheet and reading it back gives the same member. The default branch returns the Text
            // label for any value not listed.
            switch (dataType)
            {
                case DATA_TYPE.Text:
                    return TplSheetData.Define.DataType.strText;            //文字
                case DATA_TYPE.Num:
                    return TplSheetData.Define.DataType.strNum;             //数値
                case DATA_TYPE.ExternalRef:
                    return TplSheetData.Define.DataType.strExternalRef;     //外部参照
                case DATA_TYPE.Folder:
                    return TplSheetData.Define.DataType.strFolder;          //フォルダ

                case DATA_TYPE.ObjId:
                    return TplSheetData.Define.DataType.strObjId;           //オブジェクト ID
                case DATA_TYPE.ObjType:
                    return TplSheetData.Define.DataType.strObjType;         //オブジェクト タイプ
                case DATA_TYPE.Hndl:
                    return TplSheetData.Define.DataType.strHndl;            //ハンドル
                case DATA_TYPE.Lyr:
                    return TplSheetData.Define.DataType.strLyr;             //レイヤ
                case DATA_TYPE.Clr:
                    return TplSheetData.Define.DataType.strClr;             //色

                case DATA_TYPE.Bounds_Min_X:        //境界最小値（X）
                case DATA_TYPE.Bounds_Min_Y:        //境界最小値（Y）
                case DATA_TYPE.Bounds_Min_Z:        //境界最小値（Z）
                case DATA_TYPE.Bounds_Max_X:        //境界最大値（X）
                case DATA_TYPE.Bounds_Max_Y:        //境界最大値（Y）
                case DATA_TYPE.Bounds_Max_Z:        //境界最大値（Z）
                case DATA_TYPE.S3d_Bounds_Min_X:    //3d ソリッド 境界ボックス（最小値 X）
                case DATA_TYPE.S3d_Bounds_Min_Y:    //3d ソリッド 境界ボックス（最小値 Y）
                case DATA_TYPE.S3d_Bounds_Min_Z:    //3d ソリッド 境界ボックス（最小値 Z）
                case DATA_TYPE.S3d_Bounds_Max_X:    //3d ソリッド 境界ボックス（最大値 X）
                case DATA_TYPE.S3d_Bounds_Max_Y:    //3d ソリッド 境界ボックス（最大値 Y）
                case DATA_TYPE.S3d_Bounds_Max_Z:    //3d ソリッド 境界ボックス（最大値 Z）
                case DATA_TYPE.Surf_Bounds_Min_X:   //サーフェス 境界ボックス（最小値 X）
                case DATA_TYPE.Surf_Bounds_Min_Y:   //サーフェス 境界ボックス（最小値 Y）
                case DATA_TYPE.Surf_Bounds_Min_Z:   //サーフェス 境界ボックス（最小値 Z）
                case DATA_TYPE.Surf_Bounds_Max_X:   //サーフェス 境界ボックス（最大値 X）
                case DATA_TYPE.Surf_Bounds_Max_Y:   //サーフェス 境界ボックス（最大値 Y）
                case DATA_TYPE.Surf_Bounds_Max_Z:   //サーフェス 境界ボックス（最大値 Z）
                    // Bounds, centroid, position and point labels are built from the enum name
                    // rather than stored as constants. GetDataType matches them by rebuilding each
                    // candidate label.
                    return TplSheetData.Define.DataType.BoundsProName(dataType);

                case DATA_TYPE.S3d_Volume:      //3d ソリッド 体積
                    return TplSheetData.Define.DataType.strVolume;          //体積

                case DATA_TYPE.S3d_Centroid_X:  //3d ソリッド 図心（X）
                case DATA_TYPE.S3d_Centroid_Y:  //3d ソリッド 図心（Y）
                case DATA_TYPE.S3d_Centroid_Z:  //3d ソリッド 図心（Z）
                    return TplSheetData.Define.DataType.CentroidProName(dataType);

                case DATA_TYPE.BlkRef_Posi_X:   //ブロック参照 位置（X）
                case DATA_TYPE.BlkRef_Posi_Y:   //ブロック参照 位置（Y）
                case DATA_TYPE.BlkRef_Posi_Z:   //ブロック参照 位置（Z）
                    return TplSheetData.Define.DataType.PosiProName(dataType);

                case DATA_TYPE.BlkRef_Name:     //ブロック参照 名前
                    return TplSheetData.Define.DataType.strBlkName;         //名前
                case DATA_TYPE.BlkRef_Rote:     //ブロック参照 回転角度
                    return TplSheetData.Define.DataType.strRote;            //回転角度

                case DATA_TYPE.Surf_Type:       //サーフェス タイプ
                    return TplSheetData.Define.DataType.strSurfType;        //サーフェスタイプ

                case DATA_TYPE.Poly_Area:       //ポリライン 面積
                    return TplSheetData.Define.DataType.strArea;            //面積
                case DATA_TYPE.Poly_Length:     //ポリライン 長さ（周長）
                    return TplSheetData.Define.DataType.strPolyLength;      //長さ(周長)

                case DATA_TYPE.Line_Length:     //線 長さ
                    return TplSheetData.Define.DataType.strLineLength;      //長さ

                case DATA_TYPE.Line_StartPoint_X:   //線 始点（X）
                case DATA_TYPE.Line_StartPoint_Y:   //線 始点（Y）
                case DATA_TYPE.Line_StartPoint_Z:   //線 始点（Z）
                case DATA_TYPE.Line_EndPoint_X:     //線 終点（X）
                case DATA_TYPE.Line_EndPoint_Y:     //線 終点（Y）
                case DATA_TYPE.Line_EndPoint_Z:     //線 終点（Z）
                    return TplSheetData.Define.DataType.PointProName(dataType);

                default:
                    return TplSheetData.Define.DataType.strText;            //文字
            }
        }
        /// <summary>
        /// 文字列をデータ種別に直す
        /// </summary>
        /// <param name="strDataType">データ種別文字列</param>
        /// <param name="dataType">データ種別</param>
        /// <returns>true：文字列を変換できた、false：正常に変換できなかった</returns>
        private static bool GetDataType(string strDataType, out DATA_TYPE dataType)
        {
            // On a failed conversion the out value stays Text. The public overload returns that
            // value as its fallback.
            dataType = DATA_TYPE.Text;
            // The label constants must all be distinct, or the switch would not compile. For
            // example, the polyline length "長さ(周長)" and the line length "長さ" differ only by the
            // suffix.
            switch (strDataType)
            {
                case TplSheetData.Define.DataType.strText:              //文字
                    dataType = DATA_TYPE.Text;      //文字
                    break;
                case TplSheetData.Define.DataType.strNum:               //数値
                    dataType = DATA_TYPE.Num;       //数値
                    break;
                case TplSheetData.Define.DataType.strExternalRef:       //外部参照
                    dataType = DATA_TYPE.ExternalRef;   //外部参照
                    break;
                case TplSheetData.Define.DataType.strFolder:            //フォルダ
                    dataType = DATA_TYPE.Folder;    //フォルダ
                    break;

                case TplSheetData.Define.DataType.strObjId:             //オブジェクト ID
                    dataType = DATA_TYPE.ObjId;     //オブジェクト ID
                    break;
                case TplSheetData.Define.DataType.strObjType:           //オブジェクト タイプ
                    dataType = DATA_TYPE.ObjType;   //オブジェクト タイプ
                    break;
                case TplSheetData.Define.DataType.strHndl:              //ハンドル
                    dataType = DATA_TYPE.Hndl;      //ハンドル
                    break;
                case TplSheetData.Define.DataType.strLyr:               //レイヤ
                    dataType = DATA_TYPE.Lyr;       //レイヤ
                    break;
                case TplSheetData.Define.DataType.strClr:               //色
                    dataType = DATA_TYPE.Clr;       //色
                    break;

                case TplSheetData.Define.DataType.strVolume:            //体積
                    dataType = DATA_TYPE.S3d_Volume;    //3d ソリッド 体積
                    break;

                case TplSheetData.Define.DataType.strBlkName:           //名前
                    dataType = DATA_TYPE.BlkRef_Name;   //ブロック参照 名前
                    break;
                case TplSheetData.Define.DataType.strRote:              //回転角度
                    dataType = DATA_TYPE.BlkRef_Rote;   //ブロック参照 回転角度
                    break;

                case TplSheetData.Define.DataType.strSurfType:         //サーフェスタイプ
                    dataType = DATA_TYPE.Surf_Type;     //サーフェス タイプ
                    break;

                case TplSheetData.Define.DataType.strArea:              //面積
                    dataType = DATA_TYPE.Poly_Area;     //ポリライン 面積
                    break;
                case TplSheetData.Define.DataType.strPolyLength:        //長さ(周長)
                    dataType = DATA_TYPE.Poly_Length;   //ポリライン 長さ（周長）
                    break;

                case TplSheetData.Define.DataType.strLineLength:        //長さ
                    dataType = DATA_TYPE.Line_Length;   //線 長さ
                    break;

                // Composed labels cannot be case constants, so each group is matched by building
                // every member's label and comparing it with the string exactly. Spacing and the
                // full-width or half-width form must match what GetStrDataType produces.
                default:
                    bool bType = false;

                    //境界最小値（X）
                    var edataTypes = new DATA_TYPE[]
                    {
                        DATA_TYPE.Bounds_Min_X,     //境界最小値（X）
                        DATA_TYPE.Bounds_Min_Y,     //境界最小値（Y）
                        DATA_TYPE.Bounds_Min_Z,     //境界最小値（Z）
                        DATA_TYPE.Bounds_Max_X,     //境界最大値（X）
                        DATA_TYPE.Bounds_Max_Y,     //境界最大値（Y）
                        DATA_TYPE.Bounds_Max_Z,     //境界最大値（Z）
                        DATA_TYPE.S3d_Bounds_Min_X, //3d ソリッド 境界ボックス（最小値 X）
                        DATA_TYPE.S3d_Bounds_Min_Y, //3d ソリッド 境界ボックス（最小値 Y）
                        DATA_TYPE.S3d_Bounds_Min_Z, //3d ソリッド 境界ボックス（最小値 Z）
                        DATA_TYPE.S3d_Bounds_Max_X, //3d ソリッド 境界ボックス（最大値 X）
                        DATA_TYPE.S3d_Bounds_Max_Y, //3d ソリッド 境界ボックス（最大値 Y）
                        DATA_TYPE.S3d_Bounds_Max_Z, //3d ソリッド 境界ボックス（最大値 Z）
                        DATA_TYPE.Surf_Bounds_Min_X,//サーフェス 境界ボックス（最小値 X）
                        DATA_TYPE.Surf_Bounds_Min_Y,//サーフェス 境界ボックス（最小値 Y）
                        DATA_TYPE.Surf_Bounds_Min_Z,//サーフェス 境界ボックス（最小値 Z）
                        DATA_TYPE.Surf_Bounds_Max_X,//サーフェス 境界ボックス（最大値 X）
                        DATA_TYPE.Surf_Bounds_Max_Y,//サーフェス 境界ボックス（最大値 Y）
                        DATA_TYPE.Surf_Bounds_Max_Z,//サーフェス 境界ボックス（最大値 Z）
                    };
                    // The first member whose built label matches wins. Labels within a group
                    // differ by prefix, by 上部/下部 or by axis, so at most one member matches.
                    foreach (var edataType in edataTypes)
                    {
                        if (strDataType == TplSheetData.Define.DataType.BoundsProName(edataType))
                        {
                            dataType = edataType;
                            bType = true;
                            break;
                        }
                    }

                    // Each group that matches leaves the switch here. Later groups are tried only
                    // when nothing has matched yet.
                    if (bType) break;

                    //3d ソリッド 図心（X）
                    var cdataTypes = new DATA_TYPE[]
                    {
                        DATA_TYPE.S3d_Centroid_X,   //3d ソリッド 図心（X）
                        DATA_TYPE.S3d_Centroid_Y,   //3d ソリッド 図心（Y）
                        DATA_TYPE.S3d_Centroid_Z,   //3d ソリッド 図心（Z）
                    };
                    foreach (var cdataType in cdataTypes)
                    {
                        if (strDataType == TplSheetData.Define.DataType.CentroidProName(cdataType))
                        {
                            dataType = cdataType;
                            bType = true;
                            break;
                        }
                    }

                    if (bType) break;

                    //ブロック参照 位置（X）
                    var pdataTypes = new DATA_TYPE[]
                    {
                        DATA_TYPE.BlkRef_Posi_X,    //ブロック参照 位置（X）
                        DATA_TYPE.BlkRef_Posi_Y,    //ブロック参照 位置（Y）
                        DATA_TYPE.BlkRef_Posi_Z,    //ブロック参照 位置（Z）
                    };
                    foreach (var pdataType in pdataTypes)
                    {
                        if (strDataType == TplSheetData.Define.DataType.PosiProName(pdataType))
                        {
                            dataType = pdataType;
                            bType = true;
                            break;
                        }
                    }

                    if (bType) break;

                    //線 始点（X）
                    var podataTypes = new DATA_TYPE[]
                    {
                        DATA_TYPE.Line_StartPoint_X,    //線 始点（X）
                        DATA_TYPE.Line_StartPoint_Y,    //線 始点（Y）
                        DATA_TYPE.Line_StartPoint_Z,    //線 始点（Z）
                        DATA_TYPE.Line_EndPoint_X,      //線 終点（X）
                        DATA_TYPE.Line_EndPoint_Y,      //線 終点（Y）
                        DATA_TYPE.Line_EndPoint_Z,      //線 終点（Z）
                    };
                    foreach (var podataType in podataTypes)
                    {
                        if (strDataType == TplSheetData.Define.DataType.PointProName(podataType))
                        {
                            dataType = podataType;
                            bType = true;
                            break;
                        }
                    }

                    // A string matching no fixed label and no composed label, including a null or
                    // empty string, makes the method return false.
                    if (!bType) return false;       //文字
                    break;
            }
            return true;
        }
        /// <summary>
        /// 文字列をデータ種別に直す
        /// </summary>
        /// <param name="strDataType">データ種別文字列</param>
        /// <param name="b_type">変換が成功したか</param>
        /// <returns>データ種別
        /// （変換できなければDATA_TYPE.Text）</returns>
        public static DATA_TYPE GetDataType(string strDataType, out bool b_type)
        {
            // b_type is false unless the private conversion succeeds. The returned value is then
            // Text.
            b_type = false;

            DATA_TYPE dataType;
            if (GetDataType(strDataType, out dataType))
                b_type = true;
            return dataType;
        }


        /// <summary>
        /// 主キー識別フラグを文字列で取得する
        /// </summary>
        /// <returns>主キー識別フラグ文字列（TRUEの場合は"1"、FALSEの場合は"0"）</returns>
        public string GetStrKeyFlag()
        {
            if (this.KeyFlag)
                return Define.KeyFlag.nTrue.ToString();
            else
                return Define.KeyFlag.nFalse.ToString();
        }
        /// <summary>
        /// データ種別を、カスタムプロパティで使用する値種別に直す
        /// </summary>
        /// <param name="dataType">データ種別</param>
        /// <returns>値種別</returns>
        public static Autodesk.Aec.PropertyData.DataType GetDataType_ProDef(DATA_TYPE dataType)
        {
            // Only Num maps to a Real property value. Every other kind, including volume, area,
            // lengths and coordinates, is stored as Text.
            if (dataType == DATA_TYPE.Num)          //数値
                return Autodesk.Aec.PropertyData.DataType.Real;
            return Autodesk.Aec.PropertyData.DataType.Text;                   //文字 or 数値以外
        }
        /// <summary>
        /// データ種別から、プロパティ定義の種類を決定する
        /// </summary>
        /// <param name="dataType">データ種別</param>
        /// <returns>プロパティ定義の種類</returns>
        public static DEF_TYPE GetProDefType(DATA_TYPE dataType)
        {
            // The order of checks matters only if a member appears in more than one array. No
            // member does at present. A member in none of them, such as Formula-related data,
            // falls back to Manual, so this method never returns Formula.
            if (DataTypes_Manual.Contains(dataType)) return DEF_TYPE.Manual;
            if (DataTypes_Automatic.Contains(dataType)) return DEF_TYPE.Automatic;
            if (DataTypes_Custom.Contains(dataType)) return DEF_TYPE.Custom;
            return DEF_TYPE.Manual;
        }
        /// <summary>
        /// データ種別から、カスタムプロパティ定義に設定する対象オブジェクト種別一覧を決定する
        /// </summary>
        /// <param name="dataType">データ種別</param>
        /// <returns>カスタムプロパティ定義に設定する対象オブジェクト種別一覧</returns>
        public static List<AssignCondData.OBJ_TYPE> GetTargetObjTypes_CustomProDef(DATA_TYPE dataType)
        {
            // Target objects are chosen from the prefix of the enum name. A new member needs a
            // matching prefix to get a specific target.
            var strDataType = Enum.GetName(typeof(DATA_TYPE), dataType);
            // "Surf" is tested separately from "S3d". Neither prefix matches the other, so the
            // order of these checks does not change the result.
            if (strDataType.StartsWith("S3d"))
                return new List<AssignCondData.OBJ_TYPE>() { AssignCondData.OBJ_TYPE.Solid3d };

            if (strDataType.StartsWith("BlkRef"))
                return new List<AssignCondData.OBJ_TYPE>() { AssignCondData.OBJ_TYPE.BlockRef };

            if (strDataType.StartsWith("Surf"))
                return new List<AssignCondData.OBJ_TYPE>() { AssignCondData.OBJ_TYPE.Surface };

            // Both 2D and 3D polylines take the polyline area and length properties.
            if (strDataType.StartsWith("Poly"))
                return new List<AssignCondData.OBJ_TYPE>() {
                    AssignCondData.OBJ_TYPE.Polyline,
                    AssignCondData.OBJ_TYPE.Polyline3D
                };

            // Lyr does not start with "Line", so the layer kind falls through to None.
            if (strDataType.StartsWith("Line"))
                return new List<AssignCondData.OBJ_TYPE>() { AssignCondData.OBJ_TYPE.Line };

            // Manual and automatic kinds, and the unprefixed Bounds_* members, get a single None
            // entry rather than an empty list.
            return new List<AssignCondData.OBJ_TYPE>() { AssignCondData.OBJ_TYPE.None };
        }
    }
}
