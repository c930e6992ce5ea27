/*
 * Describes the shape of an XML settings file for XmlSerializer and checks that its required item
 * names are present. XMLDefine.NodeName supplies the element names used in the XmlElement
 * attributes and in the error paths, so each message names the same elements the file uses.
 * XmlData is the root element, and every section object is created in its initializer. A section
 * or field missing from the file therefore keeps its default, which for most strings is empty and
 * fails the checks. XmlData.CheckImputVal asks each section in a fixed order and stops at the
 * first failure, whose message comes back through the out parameter; nested sections check their
 * children the same way.
 */
using System.Linq;
using System.Xml.Serialization;

namespace AttributeInfoViewer.Data
{
    /// <summary>
    /// Element names and message builders for the XML settings file.
    /// </summary>
    public static class XMLDefine
    {
        /// <summary>
        /// Joins the element path with "/" inside angle brackets after a fixed prefix; e.g. nodes
        /// "A" and "B" give the prefix followed by "&lt;A/B&gt;". With no arguments the brackets
        /// are empty.
        /// </summary>
        public static string ErrXmlRoot(params string[] strNodes)
        {
            return "XMLファイルの<" + string.Join("/", strNodes) + ">";
        }
        /// <summary>
        /// Message for a required value that is missing or empty: the path from ErrXmlRoot followed
        /// by a fixed suffix.
        /// </summary>
        public static string ErrMsg_GetXmlVal(params string[] strNodes)
        {
            return ErrXmlRoot(strNodes) + "が取得できません。";
        }
        /// <summary>
        /// These strings are the element names XmlSerializer expects. If one changes, an existing
        /// file no longer fills that property, and the property keeps its default.
        /// </summary>
        public static class NodeName
        {
            public const string strXmlData = "Data";
            public const string strCtrlItemName = "コントロールファイル項目名";
            public const string strProSetDefItemName = "プロパティセット定義ファイル項目名";
            public const string strAssignCondItemName = "属性付与条件ファイル項目名";
            public const string strCheckItemName = "確認ファイル項目名";
            public const string strClrIdxItemName = "カラーインデックス項目名";
            public const string strLnkInfoItemName = "リンク設定情報ファイル項目名";

            public const string strTargetObjName = "対象オブジェクト名";
            public const string strDelimiter = "区切り文字";
            public const string strRGB = "色";
            public const string strTransparency = "透過性";


            public const string strTargetDwgFileItemName = "対象DWGファイル名";
            public const string strAssignCondFileItemName = "属性付与条件ファイル名";

            public const string strFirstItemName = "first";
            public const string strSecondItemName = "second";
            public const string strThirdItemName = "third";

            public const string strLstSheetName = "リストシート名";
            public const string strLstSheetItemName = "リストシート列名";
            public const string strTplSheetItemName = "テンプレートシート行名";
            public const string strNumDataIndexItemName = "数値データインデックス";
            public const string strStrDataIndexItemName = "文字データインデックス";

            public const string strProSetDefName = "プロパティセット定義名";
            public const string strObjKey = "オブジェクトハンドルセル";
            public const string strCheckFileName = "確認ファイル名";
            public const string strClrIdx = "カラーインデックスファイル名";

            public const string strLnkUniqueName = "リンク判別名";
            //オブジェクトタイプ
            public const string strSolid3d = "ソリッド3D";
            public const string strBlockRef = "ブロック参照";
            public const string strFace3d = "Face3D";
            public const string strSurface = "サーフェス";
            public const string strTinSurface = "TINサーフェス";
            public const string strPolyline = "ポリライン";
            public const string strPolyline3D = "ポリライン3D";
            public const string strPoint = "点";
            public const string strLine = "線";

            //色
            public const string strR = "R";
            public const string strG = "G";
            public const string strB = "B";
            //透過度
            public const string strRate = "透過度";

        }
    }

    /// <summary>
    /// Root element of the file; each section property maps to a child element named by NodeName.
    /// </summary>
    [XmlRoot(XMLDefine.NodeName.strXmlData)]
    public class XmlData
    {
        /// <summary>
        /// Initialised so that a missing section gives an empty object rather than null.
        /// CheckImputVal can then call into it and report the first missing field.
        /// </summary>
        [XmlElement(XMLDefine.NodeName.strCtrlItemName)]
        public CtrlItemName CtrlItemName { get; set; } = new CtrlItemName();

        [XmlElement(XMLDefine.NodeName.strProSetDefItemName)]
        public ProSetDefItemName ProSetDefItemName { get; set; } = new ProSetDefItemName();

        [XmlElement(XMLDefine.NodeName.strAssignCondItemName)]
        public AssignCondItemName AssignCondItemName { get; set; } = new AssignCondItemName();

        [XmlElement(XMLDefine.NodeName.strCheckItemName)]
        public CheckItemName CheckItemName { get; set; } = new CheckItemName();

        [XmlElement(XMLDefine.NodeName.strClrIdxItemName)]
        public ClrIdxItemName ClrIdxItemName { get; set; } = new ClrIdxItemName();
        [XmlElement(XMLDefine.NodeName.strLnkInfoItemName)]
        public LnkInfoItemName LnkInfoItemName { get; set; } = new LnkInfoItemName();

        [XmlElement(XMLDefine.NodeName.strTargetObjName)]
        public TargetObjName TargetObjName { get; set; } = new TargetObjName();

        [XmlElement(XMLDefine.NodeName.strDelimiter)]
        public Delimiter Delimiter { get; set; } = new Delimiter();
        [XmlElement(XMLDefine.NodeName.strRGB)]
        public RGB RGB { get; set; } = new RGB();
        [XmlElement(XMLDefine.NodeName.strTransparency)]
        public Transparency Transparency { get; set; } = new Transparency();


        /// <summary>
        /// Validates the sections in declaration order and returns false with a message for the
        /// first section that fails.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            // || stops at the first section returning false, so strErrMsg holds that section's
            // message. Each call overwrites the out value, so on success it holds whatever the
            // last section set.
            if(
                !CtrlItemName.CheckImputVal(out strErrMsg) ||
                !ProSetDefItemName.CheckImputVal(out strErrMsg) ||
                !AssignCondItemName.CheckImputVal(out strErrMsg) ||
                !CheckItemName.CheckImputVal(out strErrMsg) ||
                !ClrIdxItemName.CheckImputVal(out strErrMsg) ||
                !LnkInfoItemName.CheckImputVal(out strErrMsg) ||
                !TargetObjName.CheckImputVal(out strErrMsg) ||
                !Delimiter.CheckImputVal(out strErrMsg) ||
                !RGB.CheckImputVal(out strErrMsg) ||
                !Transparency.CheckImputVal(out strErrMsg)
              ){ return false;}
            return true;
        }

    }
    /// <summary>
    /// All five fields are required.
    /// </summary>
    public class CtrlItemName
    {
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
        /// <summary>
        /// Checks the fields in declaration order and reports only the first empty one, under the
        /// path &lt;section/field&gt;. Only null or empty is tested, so text made only of
        /// whitespace counts as present.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(TargetDwgFileItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strTargetDwgFileItemName });
                return false;
            }
            if (string.IsNullOrEmpty(AssignCondFileItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strAssignCondFileItemName });
                return false;
            }
            if (string.IsNullOrEmpty(FirstItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strFirstItemName });
                return false;
            }
            if (string.IsNullOrEmpty(SecondItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strSecondItemName });
                return false;
            }
            if (string.IsNullOrEmpty(ThirdItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strCtrlItemName, XMLDefine.NodeName.strThirdItemName });
                return false;
            }
            return true;
        }
    }
    public class ProSetDefItemName
    {
        /// <summary>
        /// The default is non-empty, so this check passes when the element is absent. An element
        /// that is present but empty still sets "" and fails.
        /// </summary>
        [XmlElement(XMLDefine.NodeName.strLstSheetName)]
        public string LstSheetName { get; set; } = "リスト";
        [XmlElement(XMLDefine.NodeName.strLstSheetItemName)]
        public LstSheetItemName LstSheetItemName { get; set; } = new LstSheetItemName();
        [XmlElement(XMLDefine.NodeName.strTplSheetItemName)]
        public TplSheetItemName TplSheetItemName { get; set; } = new TplSheetItemName();

        /// <summary>
        /// Checks the sheet name first, then the two nested groups, and returns on the first
        /// failure.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(LstSheetName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strProSetDefItemName, XMLDefine.NodeName.strLstSheetName });
                return false;
            }
            // The nested groups run only after the sheet name passes; the first failing group
            // supplies the message, with a three-level path.
            if (!LstSheetItemName.CheckImputVal(out strErrMsg) ||
                !TplSheetItemName.CheckImputVal(out strErrMsg)) { return false; }
            return true;
        }
    }
    /// <summary>
    /// Both fields are required.
    /// </summary>
    public class LstSheetItemName
    {
        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";
        /// <summary>
        /// Reports the first empty field under a three-level path that starts with the
        /// ProSetDefItemName section.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(FirstItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strProSetDefItemName, XMLDefine.NodeName.strLstSheetItemName, XMLDefine.NodeName.strFirstItemName });
                return false;
            }
            if (string.IsNullOrEmpty(SecondItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strProSetDefItemName, XMLDefine.NodeName.strLstSheetItemName, XMLDefine.NodeName.strSecondItemName });
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// All three fields are required.
    /// </summary>
    public class TplSheetItemName
    {

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strThirdItemName)]
        public string ThirdItemName { get; set; } = "";
        /// <summary>
        /// Checks in declaration order; the message path has three levels: ProSetDefItemName
        /// section, TplSheetItemName group, field.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(FirstItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strProSetDefItemName, XMLDefine.NodeName.strTplSheetItemName, XMLDefine.NodeName.strFirstItemName });
                return false;
            }
            if (string.IsNullOrEmpty(SecondItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strProSetDefItemName, XMLDefine.NodeName.strTplSheetItemName, XMLDefine.NodeName.strSecondItemName });
                return false;
            }
            if (string.IsNullOrEmpty(ThirdItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strProSetDefItemName, XMLDefine.NodeName.strTplSheetItemName, XMLDefine.NodeName.strThirdItemName });
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// All three fields are required.
    /// </summary>
    public class AssignCondItemName
    {

        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strThirdItemName)]
        public string ThirdItemName { get; set; } = "";
        /// <summary>
        /// Checks in declaration order and reports only the first empty field, under a two-level
        /// path.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(FirstItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strAssignCondItemName, XMLDefine.NodeName.strFirstItemName });
                return false;
            }
            if (string.IsNullOrEmpty(SecondItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strAssignCondItemName, XMLDefine.NodeName.strSecondItemName });
                return false;
            }
            if (string.IsNullOrEmpty(ThirdItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strAssignCondItemName, XMLDefine.NodeName.strThirdItemName });
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Both fields are required, and FirstItemName must also pass Common.CheckSheetName.
    /// </summary>
    public class CheckItemName
    {
        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";

        /// <summary>
        /// The emptiness checks run first, so the sheet name check only ever sees a non-empty
        /// FirstItemName.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(FirstItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strCheckItemName, XMLDefine.NodeName.strFirstItemName });
                return false;
            }
            if (string.IsNullOrEmpty(SecondItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strCheckItemName, XMLDefine.NodeName.strSecondItemName });
                return false;
            }
            string strSheetName2;
            // A result below 1 is treated as unusable for a sheet name, and the second output is
            // discarded. The message is built with ErrXmlRoot directly because it reports a bad
            // value rather than a missing one.
            if (Common.CheckSheetName(FirstItemName, out strSheetName2) < 1)
            {
                strErrMsg = XMLDefine.ErrXmlRoot(new string[] { XMLDefine.NodeName.strCheckItemName, XMLDefine.NodeName.strFirstItemName }) + "がシート名に使用できません。";
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// All five fields are required.
    /// </summary>
    public class ClrIdxItemName
    {
        [XmlElement(XMLDefine.NodeName.strFirstItemName)]
        public string FirstItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strSecondItemName)]
        public string SecondItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strThirdItemName)]
        public string ThirdItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strNumDataIndexItemName)]
        public string NumDataIndexItemName { get; set; } = "";
        [XmlElement(XMLDefine.NodeName.strStrDataIndexItemName)]
        public string StrDataIndexItemName { get; set; } = "";
        /// <summary>
        /// Checks the fields in declaration order and reports only the first empty one, under a
        /// two-level path.
        /// </summary>
        public bool CheckImputVal(out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(FirstItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strClrIdxItemName, XMLDefine.NodeName.strFirstItemName });
                return false;
            }
            if (string.IsNullOrEmpty(SecondItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strClrIdxItemName, XMLDefine.NodeName.strSecondItemName });
                return false;
            }
            if (string.IsNullOrEmpty(ThirdItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strClrIdxItemName, XMLDefine.NodeName.strThirdItemName });
                return false;
            }
            if (string.IsNullOrEmpty(NumDataIndexItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strClrIdxItemName, XMLDefine.NodeName.strNumDataIndexItemName });
                return false;
            }
            if (string.IsNullOrEmpty(StrDataIndexItemName))
            {
                strErrMsg = XMLDefine.ErrMsg_GetXmlVal(new string[] { XMLDefine.NodeName.strClrIdxItemName, XMLDefine.NodeName.strStrDataIndexItemName });
                return false;
            }
            return true;
        }
    }
}
