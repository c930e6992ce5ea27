// A stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel), handing the work to ClosedXML:
// the fill, font colour and borders of a range. Colours are OLE colours (red + green * 256 + blue * 65536)
// or System.Drawing.Color.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>塗りつぶし</summary>
    public class Interior
    {
        private readonly Range rg;

        internal Interior(Range rg)
        {
            this.rg = rg;
        }

        /// <summary>
        /// 塗りつぶしの色。左上のセルのOLEカラーをdoubleで返す（塗りつぶし無しは白）。System.Drawing.Color・int・doubleで設定
        /// </summary>
        public dynamic Color
        {
            get
            {
                // Only the top-left cell is read, so a range whose cells have different fills
                // reports that one cell's colour in this stub, whereas Excel returns null for a
                // mixed range.
                IXLFill fill = rg.xlWs.Cell(rg.nRow1, rg.nCol1).Style.Fill;
                if (fill.PatternType == XLFillPatternValues.None) return (double)0xFFFFFF;
                XLColor xlClr = fill.BackgroundColor;
                System.Drawing.Color clr = xlClr.ColorType == XLColorType.Theme
                    ? rg.xlWs.Workbook.Theme.ResolveThemeColor(xlClr.ThemeColor).Color
                    : xlClr.Color;
                return (double)(clr.R | clr.G << 8 | clr.B << 16);
            }
            set { rg.Style.Fill.BackgroundColor = ToXLColor((object)value); }
        }

        /// <summary>塗りつぶしの色番号（Excelの既定のパレット：1 黒、2 白、15 灰色など）</summary>
        public object ColorIndex
        {
            // Adding 7 maps Excel's palette numbers 1 to 56 onto ClosedXML's indexed colours from
            // 8; a negative value such as xlColorIndexNone is not turned into "no fill" here,
            // unlike Excel, which removes the fill.
            set { rg.Style.Fill.BackgroundColor = XLColor.FromIndex(Convert.ToInt32(value) + 7); }
        }

        /// <summary>System.Drawing.ColorかOLEカラーを、ClosedXMLの色に変換</summary>
        internal static XLColor ToXLColor(object value)
        {
            if (value is System.Drawing.Color clr) return XLColor.FromArgb(clr.R, clr.G, clr.B);
            int nOle = Convert.ToInt32(value);
            return XLColor.FromArgb(nOle & 0xFF, nOle >> 8 & 0xFF, nOle >> 16 & 0xFF);
        }
    }

    /// <summary>フォント</summary>
    public class Font
    {
        private readonly Range rg;

        internal Font(Range rg)
        {
            this.rg = rg;
        }

        /// <summary>文字の色（System.Drawing.ColorかOLEカラー）</summary>
        public object Color
        {
            set { rg.Style.Font.FontColor = Interior.ToXLColor(value); }
        }
    }

    /// <summary>範囲の罫線</summary>
    public class Borders
    {
        private readonly Range rg;

        internal Borders(Range rg)
        {
            this.rg = rg;
        }

        /// <summary>位置を指定した罫線</summary>
        public Border this[XlBordersIndex Index] => new Border(rg, Index);
    }

    /// <summary>範囲の外枠の1辺、または内側の縦線・横線</summary>
    public class Border
    {
        private readonly Range rg;
        private readonly XlBordersIndex index;

        internal Border(Range rg, XlBordersIndex index)
        {
            this.rg = rg;
            this.index = index;
        }

        /// <summary>線の種類（実線は細線）</summary>
        public object LineStyle
        {
            set
            {
                XLBorderStyleValues style = (XlLineStyle)value == XlLineStyle.xlContinuous ? XLBorderStyleValues.Thin : XLBorderStyleValues.None;
                IXLWorksheet ws = rg.xlWs;
                switch (index)
                {
                    case XlBordersIndex.xlEdgeLeft:
                        ws.Range(rg.nRow1, rg.nCol1, rg.nRow2, rg.nCol1).Style.Border.LeftBorder = style;
                        break;
                    case XlBordersIndex.xlEdgeRight:
                        ws.Range(rg.nRow1, rg.nCol2, rg.nRow2, rg.nCol2).Style.Border.RightBorder = style;
                        break;
                    case XlBordersIndex.xlEdgeTop:
                        ws.Range(rg.nRow1, rg.nCol1, rg.nRow1, rg.nCol2).Style.Border.TopBorder = style;
                        break;
                    case XlBordersIndex.xlEdgeBottom:
                        ws.Range(rg.nRow2, rg.nCol1, rg.nRow2, rg.nCol2).Style.Border.BottomBorder = style;
                        break;
                    case XlBordersIndex.xlInsideVertical:
                        for (int c = rg.nCol1 + 1; c <= rg.nCol2; c++) ws.Range(rg.nRow1, c, rg.nRow2, c).Style.Border.LeftBorder = style;
                        break;
                    case XlBordersIndex.xlInsideHorizontal:
                        for (int r = rg.nRow1 + 1; r <= rg.nRow2; r++) ws.Range(r, rg.nCol1, r, rg.nCol2).Style.Border.TopBorder = style;
                        break;
                }
            }
        }
    }
}
