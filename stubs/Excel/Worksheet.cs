// A stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel), handing the work to ClosedXML:
// a worksheet (_Worksheet holds the members, as the plug-ins reach Range through a cast to it).
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>シート</summary>
    public class _Worksheet
    {
        private readonly Workbook wb;
        internal readonly IXLWorksheet xlWs;

        internal _Worksheet(Workbook wb, IXLWorksheet xlWs)
        {
            this.wb = wb;
            this.xlWs = xlWs;
        }

        /// <summary>シート名</summary>
        public string Name
        {
            get { return xlWs.Name; }
            set { xlWs.Name = value; }
        }

        /// <summary>値か書式のあるセルを囲む範囲（空のシートはA1）</summary>
        public Range UsedRange
        {
            get
            {
                IXLRange rg = xlWs.RangeUsed(XLCellsUsedOptions.All);
                if (rg == null) return new Range(xlWs, 1, 1, 1, 1);
                return new Range(xlWs, rg.RangeAddress.FirstAddress.RowNumber, rg.RangeAddress.FirstAddress.ColumnNumber,
                    rg.RangeAddress.LastAddress.RowNumber, rg.RangeAddress.LastAddress.ColumnNumber);
            }
        }

        /// <summary>シートの全セル</summary>
        public Range Cells => new Range(xlWs, 1, 1, Range.nMaxRow, Range.nMaxCol);

        /// <summary>シートの全行</summary>
        public Range Rows => new Range(xlWs, 1, 1, Range.nMaxRow, Range.nMaxCol, Range.VIEW.Rows);

        /// <summary>シートの全列</summary>
        public Range Columns => new Range(xlWs, 1, 1, Range.nMaxRow, Range.nMaxCol, Range.VIEW.Columns);

        /// <summary>アドレスで指定する範囲：Range["A1"]、Range["A1", cell]、Range[cell1, cell2]</summary>
        public Range Range => Cells;

        /// <summary>シートを削除</summary>
        public void Delete()
        {
            // Excel, with DisplayAlerts on, asks before deleting a sheet that holds data, but this
            // stub deletes it without asking.
            xlWs.Delete();
        }

        /// <summary>パスワードでシートを保護</summary>
        public void Protect(object Password)
        {
            xlWs.Protect((string)Password);
        }

        /// <summary>シートを選択（Excelが表示されていれば、そのシートを表示）</summary>
        public void Activate()
        {
            Select();
            wb.Show(true);
        }

        /// <summary>このシートだけを選択中にする</summary>
        internal void Select()
        {
            foreach (IXLWorksheet ws in xlWs.Workbook.Worksheets) ws.SetTabSelected(ws == xlWs);
            xlWs.SetTabActive();
        }
    }

    /// <summary>シート</summary>
    public class Worksheet : _Worksheet
    {
        internal Worksheet(Workbook wb, IXLWorksheet xlWs) : base(wb, xlWs)
        {
        }
    }
}
