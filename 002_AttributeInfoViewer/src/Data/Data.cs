/*
 * Holds XML-serializable settings sections whose properties map to named XML elements and default
 * to empty strings. Each section has a CheckImputVal method that tests its fields in declaration
 * order and stops at the first failure, returning false with a message built by the XMLDefine
 * helpers. RGB and Transparency also store their parsed numbers in GetRGB and GetRate, but only
 * when validation succeeds. Callers should therefore run CheckImputVal before reading those
 * values. CtrlData and CtrlData_Reasg are plain holders for a group name and paths, with no
 * validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace AttributeInfoViewer.Data
{
    /// <summary>
    /// リンク情報項目名のクラス
    /// </summary>
    public class LnkInfoItemName
    {
        /// <summary>
        /// 入力値確認処理
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            // The out message starts empty so that every return path assigns it; on success it
            // stays empty.
            strErrMsg = "";
            // The three names are checked in the order first, second, third, and only the first
            // missing one is reported; a null value fails the same way as an empty string.
            if (string.IsNullOrEmpty(this.FirstItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("リンク設定情報ファイル項目名", "first");
                return false;
            }
            if (string.IsNullOrEmpty(this.SecondItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("リンク設定情報ファイル項目名", "second");
                return false;
            }
            if (string.IsNullOrEmpty(this.ThirdItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("リンク設定情報ファイル項目名", "third");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 1項目目
        /// </summary>
        [XmlElement("first")]
        public string FirstItemName { get; set; } = "";

        /// <summary>
        /// 2項目
        /// </summary>
        [XmlElement("second")]
        public string SecondItemName { get; set; } = "";

        /// <summary>
        /// 3項目
        /// </summary>
        [XmlElement("third")]
        public string ThirdItemName { get; set; } = "";
    }

    /// <summary>
    /// 対象オブジェクト名のクラス
    /// </summary>
    public class TargetObjName
    {
        /// <summary>
        /// 入力値確認処理
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            // The checks run in property order, so when several names are missing only the
            // earliest one, starting with Solid3d, is named in the message.
            strErrMsg = "";
            if (string.IsNullOrEmpty(this.Solid3d))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "ソリッド3D");
                return false;
            }
            if (string.IsNullOrEmpty(this.BlockRef))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "ブロック参照");
                return false;
            }
            if (string.IsNullOrEmpty(this.Face3d))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "Face3D");
                return false;
            }
            if (string.IsNullOrEmpty(this.Surface))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "サーフェス");
                return false;
            }
            if (string.IsNullOrEmpty(this.TinSurface))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "TINサーフェス");
                return false;
            }
            if (string.IsNullOrEmpty(this.Polyline))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "ポリライン");
                return false;
            }
            if (string.IsNullOrEmpty(this.Polyline3D))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "ポリライン3D");
                return false;
            }
            if (string.IsNullOrEmpty(this.Point))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "点");
                return false;
            }
            if (string.IsNullOrEmpty(this.Line))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("対象オブジェクト名", "線");
                return false;
            }
            // The nine values are collected only after every one has passed the non-empty checks,
            // so the duplicate test compares nine real names.
            var chkList = new List<string>
            {
                this.Solid3d,
                this.BlockRef,
                this.Face3d,
                this.Surface,
                this.TinSurface,
                this.Polyline,
                this.Polyline3D,
                this.Point,
                this.Line
            };
            // Distinct uses default string equality, which is ordinal and case-sensitive, so
            // "Line" and "line" count as different. For example, if Point and Line are both "X",
            // chkList has 9 entries and disList has 8, so the check fails; the message does not
            // say which entries clash.
            var disList = chkList.Distinct().ToList();
            if (chkList.Count > disList.Count)
            {
                strErrMsg = XMLDefine.ErrXmlRoot("対象オブジェクト名") + "内で入力値が重複しています。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// ソリッド3D
        /// </summary>
        [XmlElement("ソリッド3D")]
        public string Solid3d { get; set; } = "";

        /// <summary>
        /// ブロック参照
        /// </summary>
        [XmlElement("ブロック参照")]
        public string BlockRef { get; set; } = "";

        /// <summary>
        /// Face3D
        /// </summary>
        [XmlElement("Face3D")]
        public string Face3d { get; set; } = "";

        /// <summary>
        /// サーフェス
        /// </summary>
        [XmlElement("サーフェス")]
        public string Surface { get; set; } = "";

        /// <summary>
        /// TINサーフェス
        /// </summary>
        [XmlElement("TINサーフェス")]
        public string TinSurface { get; set; } = "";

        /// <summary>
        /// ポリライン
        /// </summary>
        [XmlElement("ポリライン")]
        public string Polyline { get; set; } = "";

        /// <summary>
        /// ポリライン3D
        /// </summary>
        [XmlElement("ポリライン3D")]
        public string Polyline3D { get; set; } = "";

        /// <summary>
        /// 点
        /// </summary>
        [XmlElement("点")]
        public string Point { get; set; } = "";

        /// <summary>
        /// 線
        /// </summary>
        [XmlElement("線")]
        public string Line { get; set; } = "";

    }

    /// <summary>
    /// 区切り文字のクラス
    /// </summary>
    public class Delimiter
    {
        /// <summary>
        /// 入力値確認処理
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            // The fields are validated in this fixed order: ProSetDef, ObjKey, CheckFileName,
            // ClrIdx, LnkUniqueName. An empty field is reported before any character problem in a
            // later field.
            strErrMsg = "";
            if (string.IsNullOrEmpty(this.ProSetDef))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("区切り文字", "プロパティセット定義名");
                return false;
            }
            // Only the boolean result is used here; the out value is discarded.
            if (!Common.CheckFileNameChar(this.ProSetDef, out _, false, false))
            {
                strErrMsg = XMLDefine.ErrXmlRoot("区切り文字", "プロパティセット定義名") + "にファイル・フォルダー名に使用できない文字が含まれています。";
                return false;
            }
            // Only results below -1 reject the name, so a result of -1 or higher lets ProSetDef
            // pass this check.
            if (Common.CheckSheetName(this.ProSetDef, out _) < -1)
            {
                strErrMsg = XMLDefine.ErrXmlRoot("区切り文字", "プロパティセット定義名") + "にExcelシート名に使用できない文字が含まれています。";
                return false;
            }
            // ObjKey and LnkUniqueName are only checked for emptiness, with no character check.
            // CheckFileName and ClrIdx also get the file-name character test.
            if (string.IsNullOrEmpty(this.ObjKey))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("区切り文字", "オブジェクトハンドルセル");
                return false;
            }
            if (string.IsNullOrEmpty(this.CheckFileName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("区切り文字", "確認ファイル名");
                return false;
            }
            if (!Common.CheckFileNameChar(this.CheckFileName, out _, false, false))
            {
                strErrMsg = XMLDefine.ErrXmlRoot("区切り文字", "確認ファイル名") + "にファイル・フォルダー名に使用できない文字が含まれています。";
                return false;
            }
            if (string.IsNullOrEmpty(this.ClrIdx))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("区切り文字", "カラーインデックスファイル名");
                return false;
            }
            if (!Common.CheckFileNameChar(this.ClrIdx, out _, false, false))
            {
                strErrMsg = XMLDefine.ErrXmlRoot("区切り文字", "カラーインデックスファイル名") + "にファイル・フォルダー名に使用できない文字が含まれています。";
                return false;
            }
            if (string.IsNullOrEmpty(this.LnkUniqueName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("区切り文字", "リンク判別名");
                return false;
            }
            return true;
        }

        /// <summary>
        /// プロパティセット定義名
        /// </summary>
        [XmlElement("プロパティセット定義名")]
        public string ProSetDef { get; set; } = "";

        /// <summary>
        /// オブジェクトハンドルセル
        /// </summary>
        [XmlElement("オブジェクトハンドルセル")]
        public string ObjKey { get; set; } = "";

        /// <summary>
        /// 確認ファイル名
        /// </summary>
        [XmlElement("確認ファイル名")]
        public string CheckFileName { get; set; } = "";

        /// <summary>
        /// カラーインデックスファイル名
        /// </summary>
        [XmlElement("カラーインデックスファイル名")]
        public string ClrIdx { get; set; } = "";

        /// <summary>
        /// リンク判別名
        /// </summary>
        [XmlElement("リンク判別名")]
        public string LnkUniqueName { get; set; } = "";
    }

    /// <summary>
    /// 色のクラス
    /// </summary>
    public class RGB
    {
        /// <summary>
        /// 入力値確認処理
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            // Each channel is checked for presence first and then parsed, so an empty value
            // produces the missing-value message rather than the invalid-value message.
            strErrMsg = "";
            if (string.IsNullOrEmpty(this.R))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("色", "R");
                return false;
            }
            // Default int.TryParse accepts surrounding whitespace and a sign, so " 12" and "-0"
            // pass. The range is 0 to 255 inclusive, so "255" passes while "256" and "-1" fail.
            if (!int.TryParse(this.R, out var r) || r < 0 || r > 255)
            {
                strErrMsg = XMLDefine.ErrXmlRoot("色", "R") + "がR値として正しくありません。";
                return false;
            }
            if (string.IsNullOrEmpty(this.G))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("色", "G");
                return false;
            }
            if (!int.TryParse(this.G, out var g) || g < 0 || g > 255)
            {
                strErrMsg = XMLDefine.ErrXmlRoot("色", "G") + "がG値として正しくありません。";
                return false;
            }
            if (string.IsNullOrEmpty(this.B))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("色", "B");
                return false;
            }
            if (!int.TryParse(this.B, out var b) || b < 0 || b > 255)
            {
                strErrMsg = XMLDefine.ErrXmlRoot("色", "B") + "がB値として正しくありません。";
                return false;
            }
            // Convert.ToByte cannot overflow because each channel has already been range-checked.
            // GetRGB is only overwritten when all three channels pass; on any failure it keeps its
            // previous value.
            this.GetRGB = (Convert.ToByte(r), Convert.ToByte(g), Convert.ToByte(b));
            return true;
        }

        /// <summary>
        /// R値
        /// </summary>
        [XmlElement("R")]
        public string R { get; set; } = "";

        /// <summary>
        /// G値
        /// </summary>
        [XmlElement("G")]
        public string G { get; set; } = "";

        /// <summary>
        /// B値
        /// </summary>
        [XmlElement("B")]
        public string B { get; set; } = "";

        /// <summary>
        /// Holds the parsed R, G and B values. It stays (0, 0, 0) until a CheckImputVal call
        /// succeeds.
        /// </summary>
        public (byte, byte, byte) GetRGB { get; set; } = (0, 0, 0);
    }

    /// <summary>
    /// 透過性クラス
    /// </summary>
    public class Transparency
    {
        /// <summary>
        /// 入力値確認処理
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            // Rate is the raw XML text; GetRate receives its parsed form only on success.
            strErrMsg = "";
            if (string.IsNullOrEmpty(Rate))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal("透過性", "透過度");
                return false;
            }
            // Both bounds are exclusive, so only 1 to 99 passes. "0" and "100" are rejected; "50"
            // passes and sets GetRate to 50.
            if (!int.TryParse(Rate, out int rate) || rate <= 0 || 100 <= rate)
            {
                strErrMsg = XMLDefine.ErrXmlRoot("透過性", "透過度") + "が正しくありません。";
                return false;
            }
            GetRate = rate;
            return true;
        }

        /// <summary>
        /// 透過度
        /// </summary>
        [XmlElement("透過度")]
        public string Rate { get; set; } = "";
        /// <summary>
        /// Stays 0 until CheckImputVal succeeds, so a value of 0 means validation has not yet
        /// passed.
        /// </summary>
        public int GetRate { get; set; }
    }

    /// <summary>
    /// Carries a group name and a path with no validation of its own; both default to empty
    /// strings.
    /// </summary>
    public class CtrlData
    {
        public string GrpName { get; set; } = "";

        public string DefPath { get; set; } = "";
    }

    /// <summary>
    /// Adds InfoPath to the inherited group name and path; it also defaults to an empty string.
    /// </summary>
    public class CtrlData_Reasg : CtrlData
    {
        public string InfoPath { get; set; } = "";
    }
}
