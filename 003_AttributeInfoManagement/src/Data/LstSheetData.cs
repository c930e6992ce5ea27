/*
 * Holds one validated list-sheet row: an attribute type, a non-negative branch number and the row
 * number. Setting fills these in a fixed order, and Copy duplicates all three values.
 */
namespace AttributeInfoManagement.Data
{
    public class LstSheetData
    {
        // method
        public LstSheetData Copy()
        {
            return new LstSheetData()
            {
                AttrType = AttrType,
                BranchNum = BranchNum,
                RowNum = RowNum
            };
        }

        public bool Setting(string strAttrType, string strBranchNum, int nRowNum)
        {
            // RowNum is stored before validation, so it is set even when Setting returns false. An
            // invalid attribute type stops the method before the branch number is checked.
            RowNum = nRowNum;
            if (!CheckAndSetAttrName(strAttrType))
            {
                return false;
            }
            else if (!CheckAndSetBranchNum(strBranchNum))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool CheckAndSetAttrName(string strAttrType)
        {
            string strErrMsg;
            // Null or whitespace text, or text that Common.CheckSheetName scores below 1, is
            // rejected and leaves AttrType unchanged.
            if (string.IsNullOrWhiteSpace(strAttrType) || Common.CheckSheetName(strAttrType, out strErrMsg) < 1)
            {
                return false;
            }
            else
            {
                this.AttrType = strAttrType;
                return true;
            }
        }

        public bool CheckAndSetBranchNum(string strBranchNum)
        {
            int nBN;
            // "0" and "12" are accepted. "-1", "1.5" and empty text are rejected, and BranchNum
            // stays unchanged.
            if (!int.TryParse(strBranchNum, out nBN) || nBN < 0)
            {
                return false;
            }
            else
            {
                this.BranchNum = nBN;
                return true;
            }
        }

        // property
        public string AttrType { get; set; } = "";
        public int BranchNum { get; set; } = 0;
        public int RowNum { get; set; } = 0;
    }
}
