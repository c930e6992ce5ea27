// A stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel), handing the work to ClosedXML:
// a block of cells on a worksheet, also used as a sheet's or a block's collection of rows or columns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>セル範囲（行・列のコレクションとしても使う）</summary>
    public class Range
    {
        /// <summary>シートの最大行数</summary>
        internal const int nMaxRow = 1048576;
        /// <summary>シートの最大列数</summary>
        internal const int nMaxCol = 16384;

        /// <summary>範囲の見え方：セル、行のコレクション、列のコレクション</summary>
        internal enum VIEW { Cells, Rows, Columns }

        internal readonly IXLWorksheet xlWs;
        internal readonly int nRow1, nCol1, nRow2, nCol2;
        private readonly VIEW view;

        internal Range(IXLWorksheet xlWs, int nRow1, int nCol1, int nRow2, int nCol2, VIEW view = VIEW.Cells)
        {
            this.xlWs = xlWs;
            this.nRow1 = nRow1;
            this.nCol1 = nCol1;
            this.nRow2 = nRow2;
            this.nCol2 = nCol2;
            this.view = view;
        }

        private int nHeight => nRow2 - nRow1 + 1;
        private int nWidth => nCol2 - nCol1 + 1;

        /// <summary>
        /// 範囲内の要素。[行, 列]：範囲の左上から数えたセル。[n]：行・列のコレクションではn番目の行・列、それ以外はn番目のセル。
        /// アドレス（"A1"、"A1:C5"、"1:9"）かセル範囲を渡した時は、それらを囲む範囲
        /// </summary>
        public Range this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                if (RowIndex is string || RowIndex is Range)
                {
                    Range rg1 = Resolve(RowIndex);
                    Range rg2 = IsMissing(ColumnIndex) ? rg1 : Resolve(ColumnIndex);
                    return new Range(xlWs, Math.Min(rg1.nRow1, rg2.nRow1), Math.Min(rg1.nCol1, rg2.nCol1),
                        Math.Max(rg1.nRow2, rg2.nRow2), Math.Max(rg1.nCol2, rg2.nCol2));
                }
                int n = Convert.ToInt32(RowIndex) - 1;
                if (!IsMissing(ColumnIndex)) return Cell(nRow1 + n, nCol1 + Convert.ToInt32(ColumnIndex) - 1);
                switch (view)
                {
                    case VIEW.Rows: return new Range(xlWs, nRow1 + n, nCol1, nRow1 + n, nCol2);
                    case VIEW.Columns: return new Range(xlWs, nRow1, nCol1 + n, nRow2, nCol1 + n);
                    default: return Cell(nRow1 + n / nWidth, nCol1 + n % nWidth);
                }
            }
        }

        /// <summary>
        /// 値。1セルはその値、複数セルは添字が1から始まる2次元配列（空のセルはnull、数値はdouble）。
        /// 2次元配列を設定すると左上から、それ以外は全セルに設定（数値を表す文字列は数値、空文字列は空のセル）
        /// </summary>
        public object Value
        {
            get
            {
                if (nHeight == 1 && nWidth == 1) return ToValue(xlWs.Cell(nRow1, nCol1).Value);
                var objs = (object[,])Array.CreateInstance(typeof(object), new[] { nHeight, nWidth }, new[] { 1, 1 });
                for (int r = 0; r < nHeight; r++)
                    for (int c = 0; c < nWidth; c++)
                        objs[r + 1, c + 1] = ToValue(xlWs.Cell(nRow1 + r, nCol1 + c).Value);
                return objs;
            }
            set
            {
                if (!(value is Array arr) || arr.Rank != 2)
                {
                    xlWs.Range(nRow1, nCol1, nRow2, nCol2).Value = ToCellValue(value);
                    return;
                }
                // An array smaller than the range fills only its own cells and leaves the rest
                // untouched, and a larger one is cut to the range; Excel instead writes #N/A into
                // the cells the array does not reach.
                for (int r = 0; r < Math.Min(nHeight, arr.GetLength(0)); r++)
                    for (int c = 0; c < Math.Min(nWidth, arr.GetLength(1)); c++)
                        xlWs.Cell(nRow1 + r, nCol1 + c).Value = ToCellValue(arr.GetValue(arr.GetLowerBound(0) + r, arr.GetLowerBound(1) + c));
            }
        }

        /// <summary>範囲の全セル</summary>
        public Range Cells => new Range(xlWs, nRow1, nCol1, nRow2, nCol2);

        /// <summary>範囲の行のコレクション</summary>
        public Range Rows => new Range(xlWs, nRow1, nCol1, nRow2, nCol2, VIEW.Rows);

        /// <summary>範囲の列のコレクション</summary>
        public Range Columns => new Range(xlWs, nRow1, nCol1, nRow2, nCol2, VIEW.Columns);

        /// <summary>要素数（行のコレクションは行数、列のコレクションは列数、それ以外はセル数）</summary>
        public int Count => view == VIEW.Rows ? nHeight : view == VIEW.Columns ? nWidth : nHeight * nWidth;

        /// <summary>左上のセルの行番号</summary>
        public int Row => nRow1;

        /// <summary>左上のセルの列番号</summary>
        public int Column => nCol1;

        /// <summary>塗りつぶし</summary>
        public Interior Interior => new Interior(this);

        /// <summary>罫線</summary>
        public Borders Borders => new Borders(this);

        /// <summary>フォント</summary>
        public Font Font => new Font(this);

        /// <summary>セルをロックするかどうか（シート保護時に有効）</summary>
        public object Locked
        {
            set { Style.Protection.Locked = Convert.ToBoolean(value); }
        }

        /// <summary>範囲の行（行全体の範囲や行のコレクションの時）または列を非表示にするかどうか</summary>
        public object Hidden
        {
            set
            {
                bool bIsHidden = Convert.ToBoolean(value);
                if (view == VIEW.Rows || (nCol1 == 1 && nCol2 == nMaxCol))
                {
                    if (bIsHidden) xlWs.Rows(nRow1, nRow2).Hide(); else xlWs.Rows(nRow1, nRow2).Unhide();
                }
                else
                {
                    // Any range that is neither a row collection nor full-width rows hides or
                    // shows its whole columns here, even a block such as A1:B2, where Excel
                    // refuses to set Hidden unless the range spans entire rows or columns.
                    if (bIsHidden) xlWs.Columns(nCol1, nCol2).Hide(); else xlWs.Columns(nCol1, nCol2).Unhide();
                }
            }
        }

        /// <summary>横方向の配置</summary>
        public object HorizontalAlignment
        {
            set
            {
                if ((XlHAlign)value == XlHAlign.xlHAlignCenter) Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }
        }

        /// <summary>範囲の列の幅を、範囲内の行の内容に合わせる</summary>
        public void AutoFit()
        {
            int nLastCol = Math.Min(nCol2, xlWs.LastColumnUsed()?.ColumnNumber() ?? 0);
            if (nLastCol >= nCol1) xlWs.Columns(nCol1, nLastCol).AdjustToContents(nRow1, nRow2);
        }

        /// <summary>値と書式を消去</summary>
        public void Clear()
        {
            if (nRow1 == 1 && nCol1 == 1 && nRow2 == nMaxRow && nCol2 == nMaxCol) xlWs.Style = XLWorkbook.DefaultStyle;
            xlWs.Range(nRow1, nCol1, nRow2, nCol2).Clear();
        }

        /// <summary>
        /// 範囲内で値（数式のセルは数式）が一致するセルを検索（ワイルドカード * ? ~ を使える）。
        /// Afterが無い時は左上のセルの次から検索順に探し、範囲の端で折り返す。見つからない時はnull
        /// </summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null,
            object SearchFormat = null)
        {
            string strWhat = What.ToString();
            string strPattern = "";
            for (int i = 0; i < strWhat.Length; i++)
            {
                if (strWhat[i] == '~' && i + 1 < strWhat.Length) strPattern += Regex.Escape(strWhat[++i].ToString());
                else if (strWhat[i] == '*') strPattern += ".*";
                else if (strWhat[i] == '?') strPattern += ".";
                else strPattern += Regex.Escape(strWhat[i].ToString());
            }
            if (LookAt is XlLookAt) strPattern = "^" + strPattern + "$";
            var regex = new Regex(strPattern, RegexOptions.Singleline | (MatchCase is true ? RegexOptions.None : RegexOptions.IgnoreCase));

            bool bByColumns = SearchOrder is XlSearchOrder order && order == XlSearchOrder.xlByColumns;
            Func<int, int, long> order1D = (r, c) => bByColumns ? (long)c * (nMaxRow + 1) + r : (long)r * (nMaxCol + 1) + c;
            Range rgAfter = After as Range ?? this;
            long nAfter = order1D(rgAfter.nRow1, rgAfter.nCol1);

            List<IXLCell> lstFound = xlWs.Range(nRow1, nCol1, nRow2, nCol2).CellsUsed(XLCellsUsedOptions.Contents)
                .Where(cell =>
                {
                    string strText = cell.HasFormula ? "=" + cell.FormulaA1 : cell.Value.ToString();
                    return strText != "" && regex.IsMatch(strText);
                })
                .OrderBy(cell => order1D(cell.Address.RowNumber, cell.Address.ColumnNumber)).ToList();
            if (lstFound.Count == 0) return null;

            int nIdx = SearchDirection == XlSearchDirection.xlNext
                ? lstFound.FindIndex(cell => order1D(cell.Address.RowNumber, cell.Address.ColumnNumber) > nAfter)
                : lstFound.FindLastIndex(cell => order1D(cell.Address.RowNumber, cell.Address.ColumnNumber) < nAfter);
            if (nIdx < 0) nIdx = SearchDirection == XlSearchDirection.xlNext ? 0 : lstFound.Count - 1;
            return Cell(lstFound[nIdx].Address.RowNumber, lstFound[nIdx].Address.ColumnNumber);
        }

        /// <summary>範囲の書式（シート全体・列全体・行全体はシート・列・行の書式）</summary>
        internal IXLStyle Style
        {
            get
            {
                bool bAllRows = nRow1 == 1 && nRow2 == nMaxRow;
                bool bAllCols = nCol1 == 1 && nCol2 == nMaxCol;
                if (bAllRows && bAllCols) return xlWs.Style;
                if (bAllRows) return xlWs.Columns(nCol1, nCol2).Style;
                if (bAllCols) return xlWs.Rows(nRow1, nRow2).Style;
                return xlWs.Range(nRow1, nCol1, nRow2, nCol2).Style;
            }
        }

        private Range Cell(int nRow, int nCol) => new Range(xlWs, nRow, nCol, nRow, nCol);

        /// <summary>アドレス（この範囲の左上から）かセル範囲を範囲に変換</summary>
        private Range Resolve(object cell)
        {
            if (cell is Range rg) return rg;
            IXLRangeAddress adr = xlWs.Range((string)cell).RangeAddress;
            return new Range(xlWs, nRow1 - 1 + adr.FirstAddress.RowNumber, nCol1 - 1 + adr.FirstAddress.ColumnNumber,
                nRow1 - 1 + adr.LastAddress.RowNumber, nCol1 - 1 + adr.LastAddress.ColumnNumber);
        }

        private static bool IsMissing(object obj) => obj == null || obj is Missing;

        private static object ToValue(XLCellValue val)
        {
            switch (val.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Boolean: return val.GetBoolean();
                case XLDataType.Number: return val.GetNumber();
                case XLDataType.Text: return val.GetText();
                case XLDataType.DateTime: return val.GetDateTime();
                // Cell errors fall through to here and come back as their text, such as #DIV/0!,
                // whereas Excel's interop gives an error as an Int32 code.
                default: return val.ToString();
            }
        }

        private static XLCellValue ToCellValue(object obj)
        {
            if (!(obj is string str)) return XLCellValue.FromObject(obj, CultureInfo.InvariantCulture);
            if (str == "") return Blank.Value;
            // A string becomes a number only when it reads back unchanged in invariant form:
            // "12.5" gives 12.5, but "007", "1.0" or "1e3" stay text, whereas Excel converts each
            // of those to a number.
            bool bIsNum = double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)
                && d.ToString(CultureInfo.InvariantCulture) == str;
            return bIsNum ? d : str;
        }
    }
}
