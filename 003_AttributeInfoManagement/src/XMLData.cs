/*
 * Maps the settings file 属性管理情報.xml, found next to the executable, onto a tree of serializable
 * classes and validates it before use. XmlIO.ReadXml resolves and caches the file path,
 * deserializes the UTF-8 text into XmlData with XmlSerializer, and then calls
 * XmlData.CheckImputVal. That method walks the sections in a fixed order and stops at the first
 * missing or invalid value. The NodeName constants serve both as element names in the XmlElement
 * attributes and as path segments in error messages, so renaming one changes the file format and
 * the messages together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using System.Xml.Serialization;

namespace AttributeInfoManagement
{
    public static class XMLDefine
    {
        /// <summary>
        /// Builds the "cannot be obtained" message for a node path. For example, ("キーリストファイル列名",
        /// "second") gives "XMLファイルの&lt;キーリストファイル列名/second&gt;が取得できません。".
        /// </summary>
        public static string ErrMsg_GetXmlVal(params string[] strNodes)
        {
            return $"{XMLDefine.ErrXmlRoot(strNodes)}が取得できません。";
        }
        /// <summary>
        /// Joins the node names with "/" into a path label; called with no arguments it yields
        /// "XMLファイルの&lt;&gt;".
        /// </summary>
        public static string ErrXmlRoot(params string[] strNodes)
        {
            return $"XMLファイルの<{string.Join("/", strNodes)}>";
        }

        /// <summary>
        /// The same constant, such as first, second, third or プロパティセット定義名, is reused under several
        /// parents, so an element is identified by its parent section plus this name.
        /// </summary>
        public static class NodeName
        {
            /// <summary>
            /// XmlData's XmlRoot attribute uses this name, so a file with a different root element
            /// fails to deserialize.
            /// </summary>
            public const string strXmlData = "Data";
            // --------------------------
            public const string strCtrlItemName = "コントロールファイル項目名";// NodeName
            public const string strKeyLstItemName = "キーリストファイル列名";
            public const string strProSetDefItemName = "プロパティセット定義ファイル項目名";
            public const string strAssignCondItemName = "属性付与条件ファイル項目名";
            public const string strInfoItemName_Reasg = "再付与データ属性情報ファイル列名";
            public const string strTargetObjName = "対象オブジェクト名";
            public const string strDelimiter = "区切り文字";
            public const string strCheckItemName = "確認ファイル項目名";
            // --------------------------
            public const string strTargetDwgFileItemName = "対象DWGファイル名";// NodeName/
            public const string strAssignCondFileItemName = "属性付与条件ファイル名";
            // --------------------------
            public const string strFirstItemName = "first";
            public const string strSecondItemName = "second";// ~/first
            public const string strThirdItemName = "third";// NodeName/first
            public const string strLstSheetName = "リストシート名";// NodeName/second
            public const string strLstSheetItemName = "リストシート列名";// NodeName/third
            public const string strTplSheetItemName = "テンプレートシート行名";
            public const string strProSetDefTypeNotation = "プロパティセット定義指定確認表記";
            // --------------------------
            public const string strKeyLstType = "キーリスト種別";// XXX/first
            public const string strProSetDefName = "プロパティセット定義名";// ~/second
            public const string strProDefName = "プロパティ定義名";
            // --------------------------
            public const string strObjKey = "オブジェクトハンドルセル";// XXX/first
            // --------------------------
            public const string strSolid3d = "ソリッド3D";// 対象オブジェクト名/first
            public const string strBlockRef = "ブロック参照";// ~/second
            public const string strFace3d = "Face3D";// ~/third
            public const string strSurface = "サーフェス";
            public const string strTinSurface = "TINサーフェス";
            public const string strPolyline = "ポリライン";
            public const string strPolyline3D = "ポリライン3D";
            public const string strPoint = "点";
            public const string strLine = "線";
        }
    }

    // ルートになる定義クラス
    [XmlRoot(XMLDefine.NodeName.strXmlData)]
    public class XmlData
    {
        /// <summary>
        /// 各要素の存在確認を行う
        /// </summary>
        /// <param name="strErrMsg">確認失敗時のメッセージ</param>
        /// <returns>true:問題ない/false:要素が足りていない</returns>
        public bool CheckImputVal(out string strErrMsg)
        {
            // The first failing section returns at once, so strErrMsg describes only the earliest
            // problem. On success it holds the empty string that each section check assigns first.
            strErrMsg = "";
            if (!this.CtrlItemName.CheckImputVal(out strErrMsg)) { return false; }
            if (!this.KeyLstItemName.CheckImputVal(out strErrMsg)) { return false; }
            if (!this.ProSetDefItemName.CheckImputVal(out strErrMsg)) { return false; }
            if (!this.AssignCondItemName.CheckImputVal(out strErrMsg)) { return false; }
            if (!this.InfoItemName_Reasg.CheckImputVal(out strErrMsg)) { return false; }
            if (!this.TargetObjName.CheckImputVal(out strErrMsg)) { return false; }
            if (!this.Delimiter.CheckImputVal(out strErrMsg)) { return false; }
            return true;
        }

        /// <summary>
        /// Each section property starts as a new instance, and XmlSerializer leaves that instance
        /// in place when the element is absent. A missing section therefore shows up as empty-value
        /// errors rather than a null reference.
        /// </summary>
        [XmlElement(XMLDefine.NodeName.strCtrlItemName)]
        public CtrlItemName CtrlItemName { get; set; } = new CtrlItemName();

        [XmlElement(XMLDefine.NodeName.strKeyLstItemName)]
        public KeyLstItemName KeyLstItemName { get; set; } = new KeyLstItemName();

        [XmlElement(XMLDefine.NodeName.strProSetDefItemName)]
        public ProSetDefItemName ProSetDefItemName { get; set; } = new ProSetDefItemName();

        [XmlElement(XMLDefine.NodeName.strAssignCondItemName)]
        public AssignCondItemName AssignCondItemName { get; set; } = new AssignCondItemName();

        [XmlElement(XMLDefine.NodeName.strInfoItemName_Reasg)]
        public InfoItemName_Reasg InfoItemName_Reasg { get; set; } = new InfoItemName_Reasg();

        [XmlElement(XMLDefine.NodeName.strTargetObjName)]
        public TargetObjName TargetObjName { get; set; } = new TargetObjName();

        [XmlElement(XMLDefine.NodeName.strDelimiter)]
        public Delimiter Delimiter { get; set; } = new Delimiter();

        [XmlElement(XMLDefine.NodeName.strCheckItemName)]
        public CheckItemName CheckItemName { get; set; } = new CheckItemName();
    }

    // -----------------------------------------------------------------


    public class CtrlItemName
    {
        /// <summary>
        /// Checks the five child values in declaration order and reports the first empty one; an
        /// empty first element, for example, yields the path &lt;コントロールファイル項目名/first&gt;.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.TargetDwgFileItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strTargetDwgFileItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.AssignCondFileItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strAssignCondFileItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.FirstItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strFirstItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.SecondItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strSecondItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.ThirdItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strThirdItemName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// String values default to "", so an omitted element and an empty element both fail the
        /// IsNullOrEmpty checks in the same way.
        /// </summary>
        [XmlElement(XMLDefine.NodeName.strTargetDwgFileItemName)]
        public string TargetDwgFileItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strAssignCondFileItemName)]
        public string AssignCondFileItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strThirdItemName)]
        public string ThirdItemName { get; set; } = "";
    }

    // ControlFileとは別ファイルになるかもしれないので別クラスに
    public class KeyLstItemName
    {
        /// <summary>
        /// This section requires only the first and second values.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.FirstItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strKeyLstItemName, XMLDefine.NodeName.strFirstItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.SecondItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strKeyLstItemName, XMLDefine.NodeName.strSecondItemName);
                return false;
            }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";
    }

    public class ProSetDefItemName
    {
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.LstSheetName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strProSetDefItemName, XMLDefine.NodeName.strLstSheetName);
                return false;
            }
            else
            {
                string _dummy;
                // Any result from Common.CheckSheetName below 1 is treated as unusable for an
                // Excel sheet name; the second output is not used here.
                int sheetNameCondition = Common.CheckSheetName(this.LstSheetName, out _dummy);
                if (sheetNameCondition < 1)
                {
                    strErrMsg = $"{XMLDefine.ErrXmlRoot(XMLDefine.NodeName.strProSetDefItemName, XMLDefine.NodeName.strLstSheetName)}はExcelシート名として使用できません。";
                    return false;
                }
            }

            // Nested sections are validated only after the sheet name has passed, and their
            // messages carry a three-level path.
            if (!this.LstSheetItemName.CheckImputVal(out strErrMsg)) { return false; }

            if (!this.TplSheetItemName.CheckImputVal(out strErrMsg)) { return false; }

            return true;
        }

        /// <summary>
        /// Unlike the other strings, this one defaults to "リスト". Omitting the element therefore
        /// passes with that sheet name, while an explicitly empty element still fails.
        /// </summary>
        [XmlElement(XMLDefine.NodeName.strLstSheetName)]
        public string LstSheetName { get; set; } = "リスト";

        [XmlElement(XMLDefine.NodeName.strLstSheetItemName)]
        public LstSheetItemName LstSheetItemName { get; set; } = new LstSheetItemName();

        [XmlElement(XMLDefine.NodeName.strTplSheetItemName)]
        public TplSheetItemName TplSheetItemName { get; set; } = new TplSheetItemName();
    }

    public class LstSheetItemName
    {
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.FirstItemName))
            {
                // The path repeats the parent section name, e.g.
                // <プロパティセット定義ファイル項目名/リストシート列名/first>, because this class sits one level deeper.
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strProSetDefItemName,
                    XMLDefine.NodeName.strLstSheetItemName, XMLDefine.NodeName.strFirstItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.SecondItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strProSetDefItemName,
                    XMLDefine.NodeName.strLstSheetItemName, XMLDefine.NodeName.strSecondItemName);
                return false;
            }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";
    }
    public class TplSheetItemName
    {
        /// <summary>
        /// Requires all three row names, with the same nesting and message form as
        /// LstSheetItemName.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.FirstItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strProSetDefItemName,
                    XMLDefine.NodeName.strTplSheetItemName, XMLDefine.NodeName.strFirstItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.SecondItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strProSetDefItemName,
                    XMLDefine.NodeName.strTplSheetItemName, XMLDefine.NodeName.strSecondItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.ThirdItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strProSetDefItemName,
                    XMLDefine.NodeName.strTplSheetItemName, XMLDefine.NodeName.strThirdItemName);
                return false;
            }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strThirdItemName)]
        public string ThirdItemName { get; set; } = "";
    }

    public class AssignCondItemName
    {
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.FirstItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strAssignCondItemName, XMLDefine.NodeName.strFirstItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.SecondItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strAssignCondItemName, XMLDefine.NodeName.strSecondItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.ThirdItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strAssignCondItemName, XMLDefine.NodeName.strThirdItemName);
                return false;
            }
            // The nested ProSetDefTypeNotation is checked last, and its messages start at its own
            // element name rather than at this section's name.
            if (!this.ProSetDefTypeNotation.CheckImputVal(out strErrMsg)) { return false; }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strThirdItemName)]
        public string ThirdItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strProSetDefTypeNotation)]
        public ProSetDefTypeNotation ProSetDefTypeNotation { get; set; } = new ProSetDefTypeNotation();
    }

    public class ProSetDefTypeNotation
    {
        /// <summary>
        /// Requires the key-list type, set definition and property definition notations; they are
        /// checked for presence only, with no format check.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.KeyLstType))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strProSetDefTypeNotation, XMLDefine.NodeName.strKeyLstType);
                return false;
            }
            if (string.IsNullOrEmpty(this.ProSetDefName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strProSetDefTypeNotation, XMLDefine.NodeName.strProSetDefName);
                return false;
            }
            if (string.IsNullOrEmpty(this.ProDefName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strProSetDefTypeNotation, XMLDefine.NodeName.strProDefName);
                return false;
            }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strKeyLstType)]
        public string KeyLstType { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strProSetDefName)]
        public string ProSetDefName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strProDefName)]
        public string ProDefName { get; set; } = "";
    }

    public class InfoItemName_Reasg
    {
        /// <summary>
        /// Only the single value first is required.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.FirstItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strInfoItemName_Reasg, XMLDefine.NodeName.strFirstItemName);
                return false;
            }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";
    }

    public class TargetObjName
    {
        /// <summary>
        /// All nine object names must be non-empty, and then they must all differ.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.Solid3d))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strSolid3d);
                return false;
            }
            if (string.IsNullOrEmpty(this.BlockRef))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strBlockRef);
                return false;
            }
            if (string.IsNullOrEmpty(this.Face3d))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strFace3d);
                return false;
            }
            if (string.IsNullOrEmpty(this.Surface))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strSurface);
                return false;
            }
            if (string.IsNullOrEmpty(this.TinSurface))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strTinSurface);
                return false;
            }
            if (string.IsNullOrEmpty(this.Polyline))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strPolyline);
                return false;
            }
            if (string.IsNullOrEmpty(this.Polyline3D))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strPolyline3D);
                return false;
            }
            if (string.IsNullOrEmpty(this.Point))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strPoint);
                return false;
            }
            if (string.IsNullOrEmpty(this.Line))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(
                        XMLDefine.NodeName.strTargetObjName, XMLDefine.NodeName.strLine);
                return false;
            }

            // 入力値が重複していないかを確認
            var lstSplit = new List<string> { this.Solid3d, this.BlockRef, this.Face3d, this.Surface, this.TinSurface, this.Polyline, this.Polyline3D, this.Point, this.Line };
            // Distinct uses ordinal, case-sensitive string equality, so "Line" and "line" count as
            // different values.
            var lstDis = lstSplit.Distinct().ToList();

            // A shorter distinct list means at least one repeat. If 点 and 線 were both set to "点",
            // the nine values give eight distinct ones, and the section is rejected without naming
            // the repeated entry.
            if (lstSplit.Count > lstDis.Count)
            {
                strErrMsg = $"{XMLDefine.ErrXmlRoot(XMLDefine.NodeName.strTargetObjName)}内で入力値が重複しています。";
                return false;
            }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strSolid3d)]
        public string Solid3d { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strBlockRef)]
        public string BlockRef { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strFace3d)]
        public string Face3d { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strSurface)]
        public string Surface { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strTinSurface)]
        public string TinSurface { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strPolyline)]
        public string Polyline { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strPolyline3D)]
        public string Polyline3D { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strPoint)]
        public string Point { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strLine)]
        public string Line { get; set; } = "";
    }

    public class Delimiter
    {
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.ProSetDef))
            {
                // The property ProSetDef is bound to the element プロパティセット定義名, so its messages use
                // that name in the path.
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strDelimiter, XMLDefine.NodeName.strProSetDefName);
                return false;
            }
            else
            {
                string _dummy;
                // The delimiter must be valid in file and folder names; the two false flags are
                // passed to Common.CheckFileNameChar as they stand.
                if (!Common.CheckFileNameChar(this.ProSetDef, out _dummy, false, false))
                {
                    strErrMsg = $"{XMLDefine.ErrXmlRoot(XMLDefine.NodeName.strDelimiter, XMLDefine.NodeName.strProSetDefName)}にファイル・フォルダー名に使用できない文字が含まれています。";
                    return false;
                }
                // Only results below -1 fail here. The sheet-name checks in ProSetDefItemName and
                // CheckItemName reject anything below 1, so results of -1 and 0 are accepted for
                // the delimiter.
                if (Common.CheckSheetName(this.ProSetDef, out _dummy) < -1)
                {
                    strErrMsg = $"{XMLDefine.ErrXmlRoot(XMLDefine.NodeName.strDelimiter, XMLDefine.NodeName.strProSetDefName)}にExcelシート名に使用できない文字が含まれています。";
                    return false;
                }
            }
            // The object-key value is checked for presence only, and only after the delimiter
            // checks have passed.
            if (string.IsNullOrEmpty(this.ObjKey))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strDelimiter, XMLDefine.NodeName.strObjKey);
                return false;
            }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strProSetDefName)]
        public string ProSetDef { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strObjKey)]
        public string ObjKey { get; set; } = "";
    }

    public class CheckItemName
    {
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";

            // 子要素を1つずつ確認
            if (string.IsNullOrEmpty(this.FirstItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strCheckItemName, XMLDefine.NodeName.strFirstItemName);
                return false;
            }
            if (string.IsNullOrEmpty(this.SecondItemName))
            {
                strErrMsg =
                    XMLDefine.ErrMsg_GetXmlVal(XMLDefine.NodeName.strCheckItemName, XMLDefine.NodeName.strSecondItemName);
                return false;
            }

            // Both values must be present before the first is tested as an Excel sheet name with
            // the same below-1 rule as ProSetDefItemName; the second value gets no format check.
            string _dummy;
            int sheetNameCondition = Common.CheckSheetName(this.FirstItemName, out _dummy);
            if (sheetNameCondition < 1)
            {
                strErrMsg = $"{XMLDefine.ErrXmlRoot(XMLDefine.NodeName.strCheckItemName, XMLDefine.NodeName.strFirstItemName)}がシート名に使用できません。";
                return false;
            }

            return true;
        }

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";

        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";
    }


    /// <summary>
    /// Loads XmlData from the fixed settings file through ReadXml.
    /// </summary>
    class XmlIO
    {
        private static class Define
        {
            /// <summary>
            /// 属性管理情報.xmlの格納ファイル名。
            /// プラグインフォルダ内に配置しているが他おツールと共用のため変更しない
            /// </summary>
            public const string strXmlFileName = "属性管理情報.xml";

            /// <summary>
            /// 属性管理情報.xmlの絶対パス
            /// </summary>
            public static string XMLPath
            {
                get
                {
                    // The empty string marks the path as not yet resolved. It is computed once
                    // through Common.GetFilePathInExeDir and then reused, but a null or empty
                    // result would be recomputed on every access.
                    if (string.IsNullOrEmpty(_XMLPath))
                    {
                        _XMLPath = Common.GetFilePathInExeDir(Define.strXmlFileName);
                    }
                    return _XMLPath;
                }
            }
            /// <summary>
            /// Starts as "" rather than null; the getter treats both as unresolved.
            /// </summary>
            private static string _XMLPath = "";
        }

        /// <summary>
        /// 属性管理情報.xmlを読み込んで値を取得します
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="strErrMsg"></param>
        /// <returns></returns>
        public static bool ReadXml(out XmlData xmlData, out string strErrMsg)
        {
            // Both outputs are assigned before anything can fail. After a validation failure
            // xmlData still holds the deserialized object, so callers must rely on the return
            // value rather than on xmlData being null.
            strErrMsg = "";
            xmlData = null;

            try
            {
                // ファイルがなければfalse
                if (!(File.Exists(Define.XMLPath)))
                {
                    // A missing file is reported with its full path before any read is attempted.
                    strErrMsg = $"{Define.XMLPath}の読み込みに失敗しました。";
                    return false;
                }

                // A StreamReader given UTF-8 still honours a byte-order mark if the file has one,
                // and the reader is closed before validation starts.
                using (StreamReader sr = new StreamReader(Define.XMLPath, Encoding.UTF8))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(XmlData));
                    // Malformed XML, or a root other than Data, makes Deserialize throw; the catch
                    // below turns that into a generic message.
                    xmlData = (XmlData)serializer.Deserialize(sr);
                }

                // ファイル読み込みに失敗したらfalse
                if (xmlData == null)
                {
                    strErrMsg = $"{Define.XMLPath}の読み込みに失敗しました。";
                    return false;
                }

                // 入力値の確認
                if (!xmlData.CheckImputVal(out strErrMsg))
                {
                    // strErrMsg already holds the failing section's message at this point.
                    return false;
                }

                return true;
            }
            catch
            {
                // Any exception from path resolution, I/O or deserialization is reduced to this
                // message, which names only the file rather than its full path, and the exception
                // itself is not kept.
                strErrMsg = $"{Define.strXmlFileName}の読み込みに失敗しました。";
                return false;
            }
        }
    }
}
