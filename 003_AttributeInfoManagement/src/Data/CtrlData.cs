/*
 * Holds one control entry that ties an attribute-info Excel file to a group name, a definition
 * file and the rule for assigning conditions. It also has validators that check names against the
 * other entries. CtrlData_CreateCtrl adds list-sheet rows and a deep Copy that rebuilds every
 * nested collection. CtrlData_CreateDef adds raw two-dimensional sheet data. InfoFileName has a
 * private setter, so naming a file always goes through SetInfoFileName and its checks, and Copy
 * does the same.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AttributeInfoManagement.Data
{
    public class CtrlData
    {
        // field
        public enum ASSIGN_COND_TYPE
        {
            Lyr = 0,
            ProSetDef
        }
        /// <summary>
        /// Labels that KeyLstType returns for each AssignCondType value.
        /// </summary>
        private static class Define
        {
            public const string strLyr_AssignCondType = "画層";
            public const string strUserSetting_AssignCondType = "ユーザー指定キー";
        }

        public string InfoFileName { get; private set; } = "";
        public string InfoPath { get; set; } = "";
        public string GrpName { get; set; } = "";
        public string DefRelPath { get; set; } = "";
        public string DefPath { get; set; } = "";
        /// <summary>
        /// Each value pairs a list of sheet rows with a pair of ints. Copy in CtrlData_CreateCtrl
        /// copies the rows one by one and copies the pair by value.
        /// </summary>
        public Dictionary<string, (List<TplSheetData> lstData, (int, int) result)> DictTplSheetAndData { get; set; } = null;
        public ASSIGN_COND_TYPE AssignCondType { get; set; } = ASSIGN_COND_TYPE.Lyr;
        public (string strProSetDef, string strPropDef) AssignCondDefInfo { get; set; } = ("", "");
        public Dictionary<string, List<AssignCondData>> DictAttrTypeAndCondDatas { get; set; } = null;
        public int RowNum { get; set; } = 0;

        /// <summary>
        /// A null or empty DefPath gives an empty string. Otherwise the result is only the final
        /// file-name part of the path, with any folders dropped.
        /// </summary>
        public string DefFileName
        {
            get
            {
                if (!string.IsNullOrEmpty(DefPath))
                {
                    return Path.GetFileName(DefPath);
                }
                else { return ""; }
            }
        }

        /// <summary>
        /// Any AssignCondType value outside the two defined ones gives an empty string.
        /// </summary>
        public string KeyLstType
        {
            get
            {
                switch (AssignCondType)
                {
                    case ASSIGN_COND_TYPE.Lyr:
                        return Define.strLyr_AssignCondType;
                    case ASSIGN_COND_TYPE.ProSetDef:
                        return Define.strUserSetting_AssignCondType;
                    default:
                        return "";
                }
            }
        }

        // method

        public bool SetInfoFileName(string strInfoFileName, List<CtrlData> ctrlDatas, out string strErrMsg)
        {
            strErrMsg = "";
            // The checks run in order and stop at the first failure. Only the last branch assigns
            // InfoFileName, so a rejected name leaves the previous one in place. The character
            // check's message gets the field label prepended.
            if (!Common.CheckFileNameChar(strInfoFileName, out strErrMsg, false, false))
            {
                strErrMsg = "属性情報ファイル名" + strErrMsg;
                return false;
            }
            else if (!Common.IsExcel(strInfoFileName))
            {
                strErrMsg = "属性情報ファイル[" + strInfoFileName + "]はExcelファイルではありません。";
            }
            else if (ctrlDatas.FindIndex(c => c.InfoFileName == strInfoFileName) > -1)
            {
                strErrMsg = "属性情報ファイル名[" + strInfoFileName + "]が重複しています。";
            }
            else
            {
                InfoFileName = strInfoFileName;
                return true;
            }

            // The Excel and duplicate branches only set a message and then reach this return.
            return false;
        }

        /// <summary>
        /// Validates without assigning GrpName. Both Common checks write strErrMsg, and because the
        /// || short-circuits, the message comes from whichever check failed first.
        /// </summary>
        public bool CheckGrpName(string strGrpName, List<CtrlData> ctrlDatas, out string strErrMsg)
        {
            strErrMsg = "";
            if (Common.CheckSheetName(strGrpName, out strErrMsg) < 1 || !Common.CheckFileNameChar(strGrpName, out strErrMsg, false, false))
            {
                strErrMsg = "グループ名" + strErrMsg;
                return false;
            }
            else if (ctrlDatas.FindIndex(c => c.InfoFileName != this.InfoFileName && c.GrpName == strGrpName) > -1)
            {
                strErrMsg = "グループ名[" + strGrpName + "]が重複しています。";
                return false;
            }
            else
            {
                return true;
            }
        }
    }


    public class CtrlData_CreateCtrl : CtrlData
    {
        //method

        public LstSheetData GetLstSheetData(string strAttrType)
        {
            // Returns null when no row has the attribute type. When several rows have it, the
            // first one wins.
            return LstSheetDatas.FirstOrDefault(l => l.AttrType == strAttrType);
        }

        public CtrlData_CreateCtrl Copy()
        {
            var createData = new CtrlData_CreateCtrl()
            {
                InfoPath = InfoPath,
                GrpName = GrpName,
                DefRelPath = DefRelPath,
                DefPath = DefPath,
                RowNum = RowNum,
                CondSheetName = CondSheetName,
                AssignCondType = AssignCondType,
                AssignCondDefInfo = AssignCondDefInfo
            };
            string strErrMsg;
            // The empty list makes the duplicate check pass. The result is discarded, so a name
            // that fails the character or Excel checks leaves the copy's InfoFileName empty.
            createData.SetInfoFileName(InfoFileName, new List<CtrlData>(), out strErrMsg);

            // Each null collection stays null in the copy rather than becoming empty, so null and
            // empty remain distinguishable.
            if (DictTplSheetAndData != null)
            {
                createData.DictTplSheetAndData = new Dictionary<string, (List<TplSheetData>, (int, int))>();
                foreach (var tplSheetInfo in DictTplSheetAndData)
                {
                    var sheetInfo = new List<TplSheetData>();
                    foreach (var sheetData in tplSheetInfo.Value.lstData)
                    {
                        sheetInfo.Add(sheetData.Copy());
                    }
                    // The int pair is a value tuple, so it is copied by value along with the
                    // freshly copied rows.
                    createData.DictTplSheetAndData.Add(tplSheetInfo.Key, (sheetInfo, tplSheetInfo.Value.result));
                }
            }

            if (DictAttrTypeAndCondDatas != null)
            {
                createData.DictAttrTypeAndCondDatas = new Dictionary<string, List<AssignCondData>>();
                foreach (var condData in DictAttrTypeAndCondDatas)
                {
                    var cond = new List<AssignCondData>();
                    foreach (var c in condData.Value)
                    {
                        cond.Add(c.Copy());
                    }
                    createData.DictAttrTypeAndCondDatas.Add(condData.Key, cond);
                }
            }

            if (LstSheetDatas != null)
            {
                createData.LstSheetDatas = new List<LstSheetData>();
                foreach (var c in LstSheetDatas)
                {
                    // Each row is copied field by field, so editing a row in the copy does not
                    // affect the source.
                    createData.LstSheetDatas.Add(c.Copy());
                }
            }

            return createData;
        }

        // property
        public List<LstSheetData> LstSheetDatas { get; set; } = null;
        public string CondSheetName { get; set; } = "";
    }


    public class CtrlData_CreateDef : CtrlData
    {
        //property
        public Dictionary<string, object[,]> DictInfoSheetAndDatas { get; set; } = null;
        public Dictionary<string, LstSheetData> DictLstProDefAndLstData { get; set; } = null;

        public object[,] LstInfoSheet_Reasg { get; set; } = null;
    }
}
