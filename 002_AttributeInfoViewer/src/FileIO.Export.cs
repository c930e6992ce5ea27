/*
 * Writes string grids into Excel workbooks through COM interop, one workbook per path, with one
 * worksheet per entry in that path's sheet dictionary. ExportExcelFile wraps a single path into
 * the multi-path ExportExcelFiles and turns its result codes into a message and a simpler code.
 * ExportExcelFiles starts one hidden Excel instance for the whole batch. For each path it opens or
 * creates the workbook, writes each grid from A1, frames it with DrawBorders, colours header cells
 * by sheet type, then saves and closes the workbook. Every COM object it takes is released in
 * finally blocks, and Excel is quit at the end. GetClrs_DataIdx separately reads cell fill colours
 * down one column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;


namespace AttributeInfoViewer
{
    partial class FileIO
    {
        /// <summary>
        /// Reads the fill colour of each cell below a header cell, in a column offset from it:
        /// three columns right when bIsNumDataIdx is set, otherwise one. For example, tFirst = (2,
        /// 1), nLastRow = 5 and a numbered index read column 4, rows 3 to 5, giving three colours.
        /// If nLastRow is not greater than tFirst.Item1, the loop never runs and the list is empty.
        /// </summary>
        private static List<Color> GetClrs_DataIdx(Range cells, (int, int) tFirst, int nLastRow, bool bIsNumDataIdx)
        {
            var lstClrs = new List<Color>();
            Range c = null;
            Interior clr = null;

            int nColIdx = 0;
            if (bIsNumDataIdx) nColIdx = tFirst.Item2 + 3;
            else nColIdx = tFirst.Item2 + 1;

            for (int i = (tFirst.Item1 + 1); i <= nLastRow; i++)
            {
                c = cells[i, nColIdx];
                clr = c.Interior;

                try
                {
                    // Interior.Color comes back boxed as a double, so it is unboxed to double
                    // before narrowing to int. FromOle then reads that int as an OLE colour.
                    lstClrs.Add(ColorTranslator.FromOle((int)(double)clr.Color));
                }
                finally
                {
                    // Both COM wrappers are released on every iteration, even when the colour
                    // conversion throws, so no cell reference outlives its row.
                    if (clr != null) { Marshal.ReleaseComObject(clr); clr = null; }
                    if (c != null) { Marshal.ReleaseComObject(c); c = null; }
                }
            }

            return lstClrs;
        }


        /// <summary>
        /// A single-path form of ExportExcelFiles. Result codes map as follows: -2 (bad path or
        /// write failure) becomes -1; -1 (Excel would not start) and 0 (workbook would not open)
        /// both become 0 with strErrMsg set; 1 stays 1. Only the -1 case adds the path to the front
        /// of the message, because that error is stored under a fixed key rather than the path.
        /// </summary>
        public static int ExportExcelFile(string strPath,
            Dictionary<string, (string[,] Datas, SHEET_TYPE SheetType)> dictSheetAndDatas, bool bIsProtectedFile,
            out string strErrMsg, FormProgress formPrg = null)
        {
            strErrMsg = "";

            int nRet = ExportExcelFiles(
                new Dictionary<string, Dictionary<string, (string[,], SHEET_TYPE)>>() { { strPath, dictSheetAndDatas } },
                bIsProtectedFile, out var dictPathAndErrMsg, formPrg);

            switch (nRet)
            {
                case -2:
                    // With one path there is at most one recorded error, so the last entry is the
                    // one for this call.
                    strErrMsg = dictPathAndErrMsg.Last().Value;
                    return -1;
                case -1:
                    strErrMsg = strPath + "の書き出し時に、" + dictPathAndErrMsg.Last().Value;
                    return 0;
                case 0:
                    strErrMsg = dictPathAndErrMsg.Last().Value;
                    return 0;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Returns -1 if Excel cannot start and -2 on the first invalid path or write failure,
        /// abandoning any paths not yet reached. It returns 0 if some workbook failed to open while
        /// the rest were still processed, and 1 if every path was written. dictPathAndErrMsg is
        /// keyed by file path, except for the Excel start failure.
        /// </summary>
        public static int ExportExcelFiles(
            Dictionary<string, Dictionary<string, (string[,] Datas, SHEET_TYPE SheetType)>> dictPathAndDatas,
            bool bIsProtectedFile, out Dictionary<string, string> dictPathAndErrMsg, FormProgress formPrg = null)
        {
            dictPathAndErrMsg = new Dictionary<string, string>();

            Microsoft.Office.Interop.Excel.Application appExcel = null;
            Workbooks wbs = null;

            if (formPrg != null)
            {
                formPrg.InitPrgVal();
                formPrg.PrgAction = "Excelアプリケーションを起動しています。";
            }

            try
            {
                try
                {
                    // A failure here (for example, Excel not installed) is reported under a fixed
                    // key rather than a file path, and nothing is written.
                    appExcel = Common.CreateExcelObj();
                    appExcel.Visible = false;
                    // Suppressing alerts lets Save, SaveAs, Close and sheet deletion run without
                    // any confirmation dialog.
                    appExcel.DisplayAlerts = false;
                }
                catch
                {
                    dictPathAndErrMsg.Add("strErrMsg_ExcelAppStart", "Excelアプリケーションの起動に失敗しました。");
                    return -1;
                }

                wbs = appExcel.Workbooks;

                if (formPrg != null) formPrg.UpdatePrgVal();

                foreach (var kvPathAndDatas in dictPathAndDatas)
                {
                    string strFilePath = kvPathAndDatas.Key;
                    // A path that fails the character check stops the whole batch with -2, not
                    // just this file.
                    if (!Common.CheckPathChar(strFilePath, out string strErrMsg, false, true))
                    {
                        dictPathAndErrMsg.Add(strFilePath, strErrMsg);
                        return -2;
                    }

                    Dictionary<string, (string[,] Datas, SHEET_TYPE SheetType)> dictSheetAndDatas =
                        kvPathAndDatas.Value;

                    // Stays false if CheckExportFile throws, so the finally block's
                    // SetReadOnlyFile call always has a defined value.
                    bool bReadOnlyToSet = false;
                    Workbook wb = null;
                    Sheets wss = null;
                    Worksheet ws = null;
                    Range rg = null;

                    try
                    {
                        if (formPrg != null)
                        {
                            formPrg.InitPrgVal();
                            formPrg.PrgAction = strFilePath + "をオープンしています。";
                        }

                        CheckExportFile(strFilePath, out bool bExists, out bReadOnlyToSet);

                        bool bSaveAsMode = false;
                        if (bExists)
                        {
                            if (!OpenWorkbook(wbs, strFilePath, false, bIsProtectedFile, out wb, out bSaveAsMode, out strErrMsg))
                            {
                                dictPathAndErrMsg.Add(strFilePath, strErrMsg);
                                // An open failure is recorded and the loop moves on. The finally
                                // block below still runs for this path.
                                continue;
                            }
                            wss = wb.Worksheets;
                            // Deletes from the last sheet down to the second, so the remaining
                            // indexes stay valid. One sheet is kept because a workbook cannot have
                            // zero sheets.
                            for (int i = wss.Count; i > 1; i--)
                            {
                                ws = wss[i];
                                ws.Delete();
                                Marshal.ReleaseComObject(ws);
                                ws = null;
                            }

                            ws = wss[1];
                            rg = ws.Cells;
                            rg.Clear();
                            // The kept sheet gets a default name. Otherwise its old name would
                            // remain when the first entry's type is one that skips renaming.
                            ws.Name = "Sheet1";

                            Marshal.ReleaseComObject(rg);
                            rg = null;
                            Marshal.ReleaseComObject(ws);
                            ws = null;
                        }
                        else
                        {
                            wb = wbs.Add();
                            wss = wb.Worksheets;
                        }

                        if (dictSheetAndDatas.Count > 1)
                        {
                            // Adds Count - 1 sheets so that, together with the kept sheet, there
                            // is one sheet per entry. An empty dictionary adds none and saves the
                            // workbook with its remaining sheet.
                            for (int i = 0; i < (dictSheetAndDatas.Count - 1); i++)
                            {
                                Marshal.ReleaseComObject(wss.Add());
                            }
                        }

                        if (formPrg != null)
                        {
                            formPrg.UpdatePrgVal();
                            formPrg.InitPrgVal(dictSheetAndDatas.Count);
                            formPrg.PrgAction = strFilePath + "を出力しています。";
                        }

                        // Sheet positions are 1-based and are assigned in dictionary enumeration
                        // order.
                        int nIdx = 1;
                        foreach (var kv in dictSheetAndDatas)
                        {
                            try
                            {
                                ws = wss[nIdx];
                                var (datas, nSheetType) = kv.Value;

                                // Types in Sheets_NoNameSet keep whatever name the sheet already
                                // has.
                                if (!Define.Sheets_NoNameSet.Contains(nSheetType))
                                {
                                    ws.Name = kv.Key;
                                }

                                // A grid with zero rows or zero columns is skipped, leaving the
                                // sheet named but empty.
                                if (datas.GetLength(0) > 0 && datas.GetLength(1) > 0)
                                {
                                    Range rgEnd = null;
                                    Range rgCell = null;
                                    Range rgTop = null;
                                    Range rgCol = null;
                                    Range rgBorder = null;
                                    Range rgHeader = null;
                                    Range rgLastCol = null;
                                    Interior interior = null;

                                    try
                                    {
                                        rg = ws.Cells;
                                        // The end cell matches the array size. For example, a 3x2
                                        // grid gives the range A1:B3, and the whole array is
                                        // written in one assignment.
                                        rgEnd = rg[datas.GetLength(0), datas.GetLength(1)];
                                        rgCell = ws.Range["A1", rgEnd];
                                        rgCell.Value = datas;

                                        rgTop = rgCell.Rows;
                                        rgCol = rgCell.Columns;
                                        rgCol.AutoFit();

                                        // The enum value zero frames A1:A4 and A5 to the data end
                                        // as two separate bordered blocks, instead of one frame
                                        // around the whole grid.
                                        if (nSheetType == 0) // コントロールビュー
                                        {
                                            rgBorder = ws.Range["A1:A4"];
                                            DrawBorders(rgBorder);
                                            // Released before rgBorder is reused, so the first
                                            // range does not leak. The second range is released in
                                            // the finally block.
                                            Marshal.ReleaseComObject(rgBorder);
                                            rgBorder = null;
                                            rgBorder = ws.Range["A5", rgEnd];
                                            DrawBorders(rgBorder);
                                        }
                                        else
                                        {
                                            DrawBorders(rgCell);
                                        }

                                        switch (nSheetType)
                                        {
                                            case SHEET_TYPE.Ctrl: // コントロールビュー
                                                rgHeader = ws.Range["A1"];
                                                interior = rgHeader.Interior;
                                                interior.Color = Define.ColHeaderColor1;
                                                Marshal.ReleaseComObject(interior);
                                                interior = null;
                                                Marshal.ReleaseComObject(rgHeader);
                                                rgHeader = null;

                                                rgHeader = ws.Range["A3"];
                                                interior = rgHeader.Interior;
                                                interior.Color = Define.ColHeaderColor1;
                                                Marshal.ReleaseComObject(interior);
                                                interior = null;
                                                Marshal.ReleaseComObject(rgHeader);
                                                rgHeader = null;

                                                // The last header range and its interior are left
                                                // for the finally block to release.
                                                rgHeader = ws.Range["A5:C5"];

                                                interior = rgHeader.Interior;
                                                interior.Color = Define.ColHeaderColor1;
                                                break;
                                            case SHEET_TYPE.Cond_Reasg:
                                            case SHEET_TYPE.Lst:
                                            case SHEET_TYPE.LnkInfo: // リンク情報
                                                // Rows collection index 1 is the first row of the
                                                // written range, so the colour spans exactly the
                                                // data's width.
                                                rgHeader = rgTop[1];

                                                interior = rgHeader.Interior;
                                                interior.Color = Define.ColHeaderColor1;
                                                break;
                                            case SHEET_TYPE.Tpl: // 出力テンプレート
                                                // rgCol.Count is the number of data columns. With 5
                                                // columns, the two header bands cover B1:E1 and
                                                // B2:E2, while A1:A8 gets the row-header colour.
                                                rgLastCol = rg[1, rgCol.Count];
                                                rgHeader = ws.Range["B1", rgLastCol];
                                                interior = rgHeader.Interior;
                                                interior.Color = Define.ColHeaderColor2;
                                                rgHeader.HorizontalAlignment = XlHAlign.xlHAlignCenter;

                                                Marshal.ReleaseComObject(interior);
                                                interior = null;
                                                Marshal.ReleaseComObject(rgHeader);
                                                rgHeader = null;
                                                Marshal.ReleaseComObject(rgLastCol);
                                                rgLastCol = null;

                                                rgLastCol = rg[2, rgCol.Count];
                                                rgHeader = ws.Range["B2", rgLastCol];
                                                interior = rgHeader.Interior;
                                                interior.Color = Define.ColHeaderColor1;
                                                rgHeader.HorizontalAlignment = XlHAlign.xlHAlignCenter;

                                                Marshal.ReleaseComObject(interior);
                                                interior = null;
                                                Marshal.ReleaseComObject(rgHeader);
                                                rgHeader = null;

                                                rgHeader = ws.Range["A1:A8"];
                                                interior = rgHeader.Interior;
                                                interior.Color = Define.RowHeaderColor;
                                                break;
                                            case SHEET_TYPE.Info:
                                            case SHEET_TYPE.Alias:
                                                rgHeader = rgTop[1];

                                                interior = rgHeader.Interior;
                                                interior.Color = Define.ColHeaderColor2;

                                                break;
                                        }
                                    }
                                    finally
                                    {
                                        // Releases whatever the switch left held, whichever case
                                        // ran or threw, roughly in reverse order of acquisition.
                                        if (interior != null)
                                        {
                                            Marshal.ReleaseComObject(interior);
                                            interior = null;
                                        }

                                        if (rgHeader != null)
                                        {
                                            Marshal.ReleaseComObject(rgHeader);
                                            rgHeader = null;
                                        }

                                        if (rgLastCol != null)
                                        {
                                            Marshal.ReleaseComObject(rgLastCol);
                                            rgLastCol = null;
                                        }

                                        if (rgBorder != null)
                                        {
                                            Marshal.ReleaseComObject(rgBorder);
                                            rgBorder = null;
                                        }

                                        if (rgCol != null)
                                        {
                                            Marshal.ReleaseComObject(rgCol);
                                            rgCol = null;
                                        }

                                        if (rgTop != null)
                                        {
                                            Marshal.ReleaseComObject(rgTop);
                                            rgTop = null;
                                        }

                                        if (rgCell != null)
                                        {
                                            Marshal.ReleaseComObject(rgCell);
                                            rgCell = null;
                                        }

                                        if (rgEnd != null)
                                        {
                                            Marshal.ReleaseComObject(rgEnd);
                                            rgEnd = null;
                                        }

                                        if (rg != null)
                                        {
                                            Marshal.ReleaseComObject(rg);
                                            rg = null;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                if (ws != null)
                                {
                                    Marshal.ReleaseComObject(ws);
                                    ws = null;
                                }

                                // Advances the sheet position and progress in finally, so both
                                // move in step with the dictionary even when a sheet has no data.
                                nIdx++;

                                if (formPrg != null) formPrg.UpdatePrgVal();
                            }
                        }

                        // An existing workbook is saved in place unless OpenWorkbook asked for
                        // save-as mode. A new workbook is always saved with SaveAs, passing the
                        // third positional argument (the password) only when bIsProtectedFile is
                        // set.
                        if (bExists)
                        {
                            if (bSaveAsMode)
                            {
                                // xlNoChange keeps the workbook's current access mode while the
                                // password argument is applied.
                                wb.SaveAs(strFilePath, Type.Missing, "<WORKBOOK_PASSWORD>", Type.Missing,
                                    Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing,
                                    Type.Missing, Type.Missing, Type.Missing,
                                    Type.Missing);
                            }
                            else
                            {
                                wb.Save();
                            }
                        }
                        else
                        {
                            if (bIsProtectedFile)
                            {
                                wb.SaveAs(strFilePath, Type.Missing, "<WORKBOOK_PASSWORD>", Type.Missing, Type.Missing,
                                    Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                    Type.Missing, Type.Missing,
                                    Type.Missing);
                            }
                            else
                            {
                                wb.SaveAs(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                    Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                    Type.Missing, Type.Missing,
                                    Type.Missing);
                            }
                        }
                    }
                    catch
                    {
                        // Any COM or IO failure for this file ends the whole batch. The finally
                        // block still closes the workbook and reapplies the read-only flag.
                        dictPathAndErrMsg.Add(strFilePath, strFilePath + "の書き出し中にエラーが発生しました。");
                        return -2;
                    }
                    finally
                    {
                        if (rg != null)
                        {
                            Marshal.ReleaseComObject(rg);
                            rg = null;
                        }

                        if (ws != null)
                        {
                            Marshal.ReleaseComObject(ws);
                            ws = null;
                        }

                        if (wss != null)
                        {
                            Marshal.ReleaseComObject(wss);
                            wss = null;
                        }

                        if (wb != null)
                        {
                            // Closed without arguments after saving. Because alerts are off, no
                            // prompt appears, even on the error path.
                            wb.Close();
                            Marshal.ReleaseComObject(wb);
                            wb = null;
                        }

                        // Runs whatever the outcome, passing the read-only flag that
                        // CheckExportFile produced for this path.
                        SetReadOnlyFile(strFilePath, bReadOnlyToSet);
                    }
                }
            }
            finally
            {
                if (wbs != null)
                {
                    Marshal.ReleaseComObject(wbs);
                    wbs = null;
                }

                if (appExcel != null)
                {
                    // Alerts are switched back on before Quit, so the shared Excel instance is not
                    // left with them suppressed.
                    appExcel.DisplayAlerts = true;
                    appExcel.Quit();
                    Marshal.ReleaseComObject(appExcel);
                    appExcel = null;
                }
            }

            // Reached only when no early return happened, so any recorded entry here comes from a
            // workbook that failed to open.
            if (dictPathAndErrMsg.Count > 0) return 0;
            return 1;
        }

        /// <summary>
        /// Gives every cell in the range a continuous line: the four outer edges plus the inside
        /// vertical and horizontal lines, forming a full grid.
        /// </summary>
        private static void DrawBorders(Range range)
        {
            Borders borders = null;
            Border border = null;

            try
            {
                borders = range.Borders;
                border = borders[XlBordersIndex.xlEdgeLeft];
                border.LineStyle = XlLineStyle.xlContinuous;

                // Each Border wrapper is released before the next one is fetched into the same
                // variable. Only the last one is left for the finally block.
                Marshal.ReleaseComObject(border);
                border = null;

                border = borders[XlBordersIndex.xlEdgeRight];
                border.LineStyle = XlLineStyle.xlContinuous;

                Marshal.ReleaseComObject(border);
                border = null;

                border = borders[XlBordersIndex.xlEdgeTop];
                border.LineStyle = XlLineStyle.xlContinuous;

                Marshal.ReleaseComObject(border);
                border = null;

                border = borders[XlBordersIndex.xlEdgeBottom];
                border.LineStyle = XlLineStyle.xlContinuous;

                Marshal.ReleaseComObject(border);
                border = null;

                border = borders[XlBordersIndex.xlInsideVertical];
                border.LineStyle = XlLineStyle.xlContinuous;

                Marshal.ReleaseComObject(border);
                border = null;

                border = borders[XlBordersIndex.xlInsideHorizontal];
                border.LineStyle = XlLineStyle.xlContinuous;
            }
            finally
            {
                if (border != null)
                {
                    Marshal.ReleaseComObject(border);
                    border = null;
                }

                if (borders != null)
                {
                    Marshal.ReleaseComObject(borders);
                    borders = null;
                }
            }
        }
    }
}
