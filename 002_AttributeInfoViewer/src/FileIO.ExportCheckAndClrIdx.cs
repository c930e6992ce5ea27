/*
 * Writes string tables into hidden Excel instances through COM interop, as the FileIO part for
 * exporting a check workbook and a color-index sheet. ExportCheckExcel rebuilds a workbook so it
 * has one protected sheet per dictionary entry, with only a lower-right block editable.
 * ExportClrIdxSheet replaces or adds one named sheet, writes a first table at A1, stacks later
 * tables below it and colors their index cells with gradients from a color list. Both call
 * CheckExportFile first: isFileExist picks between opening the book and using Save, or creating
 * one and using SaveAs, and isFileOpen is handed to SetReadOnlyFile at the end. Every COM object
 * is held in a local and released in a finally block, children before parents, before the workbook
 * is closed and Excel quits.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    partial class FileIO
    {
        //エクセルに２次元配列の文字データを出力
        public static bool ExportCheckExcel(FormProgress formPrg, string strPath,
                                        Dictionary<string, string[,]> dictProSetAndDatas, out string strErrMsg)
        {
            // Each key of dictProSetAndDatas becomes a sheet name and its array that sheet's
            // cells, in enumeration order; strErrMsg starts empty so a true result carries no
            // message.
            strErrMsg = "";

            // Declared outside the try so the outer finally can release whatever was acquired
            // before a failure, and so isFileOpen still reaches SetReadOnlyFile.
            bool isFileOpen = false;
            Microsoft.Office.Interop.Excel.Application app = null;
            Microsoft.Office.Interop.Excel.Workbooks workbooks = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            Microsoft.Office.Interop.Excel.Sheets worksheets = null;
            Microsoft.Office.Interop.Excel.Worksheet worksheet = null;
            try
            {
                //プログレスバー初期化
                formPrg.InitPrgVal();
                formPrg.PrgAction = "確認ファイルを作成、またはオープンしています。";

                //ファイルの存在確認、
                //または排他的にオープン不可能な状態（フラグ＝isFileOpen）で再オープン、削除＋新規作成
                bool isFileExist = false;
                // isFileExist decides below whether the workbook is opened and saved in place or
                // created and saved as strPath.
                CheckExportFile(strPath, out isFileExist, out isFileOpen);

                //excel起動
                try
                {
                    // Excel runs hidden with alerts off so that sheet deletion and saving do not
                    // stop on dialogs.
                    app = new Microsoft.Office.Interop.Excel.Application()
                    {
                        Visible = false,
                        DisplayAlerts = false
                    };
                }
                catch
                {
                    strErrMsg = "Excelアプリケーションの起動に失敗しました。";
                    // This return still passes through the outer finally, so SetReadOnlyFile runs
                    // even when Excel cannot start.
                    return false;
                }
                workbooks = app.Workbooks;

                int nDataSet = 1;
                if (isFileExist == true)
                {
                    bool isBookOpen = false;
                    // On failure OpenWorkbook has filled strErrMsg itself, so its message is
                    // returned unchanged.
                    if (!OpenWorkbook(workbooks, strPath, false, false,
                                        out workbook, out isBookOpen, out strErrMsg))
                        return false;
                    worksheets = workbook.Worksheets;

                    //必要なワークシートの確保、それ以外のワークシートは削除
                    //例：一般的には先頭のワークシートのみ残して、それ以外は削除
                    Worksheet wsTemp = null;
                    Worksheet wsNew = null;
                    try
                    {
                        wsTemp = worksheets[1];
                        // A fresh sheet is inserted before the first one so the workbook still has
                        // a sheet after the old ones are deleted; Excel refuses to delete the last
                        // remaining sheet.
                        wsNew = worksheets.Add(wsTemp);
                    }
                    finally
                    {
                        if (wsNew != null) { Marshal.ReleaseComObject(wsNew); wsNew = null; }
                        if (wsTemp != null) { Marshal.ReleaseComObject(wsTemp); wsTemp = null; }
                    }
                    // Deleting from the highest index downward keeps lower indices valid; the loop
                    // stops before index 1, so only the sheet just added survives, with no old
                    // contents.
                    for (int iSheet = worksheets.Count; iSheet > 1; iSheet--)
                    {
                        worksheet = worksheets[iSheet];
                        worksheet.Delete();
                        Marshal.ReleaseComObject(worksheet);
                        worksheet = null;
                    }
                }
                else
                {
                    //新規のワークシートを作成
                    workbook = workbooks.Add(Type.Missing);
                    worksheets = workbook.Worksheets;
                }
                //ワークシートの追加
                if (dictProSetAndDatas.Count > 1)
                {
                    object objAdded = null;
                    try
                    {
                        // Adds Count-1 sheets so that, with the remaining one, indices 1..Count
                        // line up with the dictionary entries; with 0 or 1 entries nothing is
                        // added.
                        objAdded = worksheets.Add(Count: dictProSetAndDatas.Count - 1);
                    }
                    finally
                    {
                        if (objAdded != null) { Marshal.ReleaseComObject(objAdded); objAdded = null; }
                    }
                }

                //プログレスバー
                formPrg.UpdatePrgVal();
                // The bar is reset to one step per sheet, advanced in the per-sheet finally so a
                // step is counted even when that sheet throws.
                formPrg.InitPrgVal(dictProSetAndDatas.Count);
                formPrg.PrgAction = "確認ファイルを出力しています。";

                //各ワークシートにセルデータを出力
                nDataSet = 1;
                string strBookName = Path.GetFileNameWithoutExtension(strPath);
                // These Range locals live outside the loop so the per-sheet finally can release
                // them; it resets each to null, so one sheet never releases another sheet's
                // objects.
                Range range = null;
                Range cells = null;
                Range rgColumns = null;
                Range rgTitle = null;
                Range rgBody = null;
                Range rgGridEdit = null;
                foreach (KeyValuePair<string, string[,]> pairNameAndDatas in dictProSetAndDatas)
                {
                    string strSheetName = pairNameAndDatas.Key;
                    string[,] strSheetDatas = pairNameAndDatas.Value;
                    try
                    {
                        // nDataSet walks sheets 1, 2, ... in step with the dictionary; a name
                        // Excel rejects as a sheet name throws into the outer catch.
                        worksheet = worksheets[nDataSet];
                        worksheet.Name = strSheetName;
                        cells = worksheet.Cells;
                        // The whole sheet is made gray and locked first; the editable block below
                        // undoes both for its cells.
                        cells.Interior.ColorIndex = 15; // 灰色
                        cells.Locked = true;

                        //文字列の出力
                        range = cells[strSheetDatas.GetLength(0), strSheetDatas.GetLength(1)];
                        // cells[rows, cols] is the bottom-right cell, so A1 through it matches the
                        // array exactly; a 10×6 array fills A1:F10 in one Value assignment.
                        rgBody = worksheet.Range["A1", range];
                        rgBody.Value = strSheetDatas;

                        //タイトル行の編集
                        rgTitle = worksheet.Range["A2", range];
                        rgColumns = rgTitle.Columns;
                        // Column widths are fitted from row 2 down, so row 1 text does not widen
                        // the columns.
                        rgColumns.AutoFit();

                        //編集可能セル
                        rgGridEdit = worksheet.Range["B5", range];
                        // From B5 to the bottom-right cell the cells turn white and unlocked; for
                        // the 10×6 example that is B5:F10, the only cells editable once the sheet
                        // is protected.
                        rgGridEdit.Interior.ColorIndex = 2; // 白
                        rgGridEdit.Locked = false;
                    }
                    finally
                    {
                        if (rgColumns != null) { Marshal.ReleaseComObject(rgColumns); rgColumns = null; }
                        if (rgTitle != null) { Marshal.ReleaseComObject(rgTitle); rgTitle = null; }
                        if (rgBody != null) { Marshal.ReleaseComObject(rgBody); rgBody = null; }
                        if (range != null) { Marshal.ReleaseComObject(range); range = null; }
                        if (cells != null) { Marshal.ReleaseComObject(cells); cells = null; }
                        if (rgGridEdit != null) { Marshal.ReleaseComObject(rgGridEdit); rgGridEdit = null; }

                        // Protection is applied in the finally, so a sheet that failed partway is
                        // still protected before it is released.
                        if (worksheet != null)
                        {
                            //保護設定（変更禁止）
                            worksheet.Protect("<SHEET_PROTECT_PASSWORD>");
                            Marshal.ReleaseComObject(worksheet);
                            worksheet = null;
                        }

                        //プログレスバー
                        formPrg.UpdatePrgVal();
                    }
                    nDataSet++;
                }

                //ワークブックを上書き保存
                if (isFileExist == true)
                    workbook.Save();
                else
                    workbook.SaveAs(strPath);
            }
            catch
            {
                // Any COM failure in the try, such as a rejected sheet name, ends as false with
                // this message; the finally below still cleans up.
                strErrMsg = strPath + "の書込中にエラーが発生しました。";
                return false;
            }
            finally
            {
                // Released in reverse order of acquisition; worksheet is normally already null
                // here and is held only if an exception interrupted a sheet.
                if (worksheet != null) { Marshal.ReleaseComObject(worksheet); worksheet = null; }
                if (worksheets != null) { Marshal.ReleaseComObject(worksheets); worksheets = null; }
                if (workbook != null)
                {
                    // On success Close follows Save or SaveAs.
                    workbook.Close();
                    Marshal.ReleaseComObject(workbook);
                    workbook = null;
                }
                if (workbooks != null) { Marshal.ReleaseComObject(workbooks); workbooks = null; }
                if (app != null)
                {
                    // DisplayAlerts is restored before Quit.
                    app.DisplayAlerts = true;
                    app.Quit();
                    Marshal.ReleaseComObject(app);
                    app = null;
                }

                //ファイルを再度読み取り専用にする
                SetReadOnlyFile(strPath, isFileOpen);
            }
            // Reached only when neither the startup catch, OpenWorkbook nor the outer catch
            // returned false.
            return true;
        }
        
        /// <summary>
        /// Writes strExportDatas[0] at A1 of the sheet named strSheetName, then stacks each later
        /// array directly beneath the previous one from column A and colors index cells.
        /// strExportDatas needs at least one entry, and clrs at least four colors once a numeric or
        /// string index block appears: string indices use clrs[0] to clrs[1] in column B, numeric
        /// indices clrs[2] to clrs[3] in column D. A shortfall throws and returns false through the
        /// outer catch.
        /// </summary>
        public static bool ExportClrIdxSheet(string strPath, string strSheetName,
                                    List<string[,]> strExportDatas,
                                    List<Color> clrs,
                                    out string strErrMsg)
        {
            strErrMsg = "";

            bool isFileOpen = false;
            Microsoft.Office.Interop.Excel.Application app = null;
            Microsoft.Office.Interop.Excel.Workbooks workbooks = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            Microsoft.Office.Interop.Excel.Sheets worksheets = null;
            Microsoft.Office.Interop.Excel.Worksheet worksheet = null;
            // All Range locals are declared here so the outer finally can release whichever one is
            // still held when an exception leaves the try.
            Range cells = null;
            Range rgUsed = null;
            Range range = null;
            Range rgWrite = null;
            Range rgTemp = null;
            Range rgIdx = null;
            try
            {
                //ファイルの存在確認、
                //または排他的にオープン不可能な状態（フラグ＝isFileOpen）で再オープン、削除＋新規作成
                bool isFileExist = false;
                // isFileExist picks opening in place versus a new book; isFileOpen is kept for
                // SetReadOnlyFile in the finally.
                CheckExportFile(strPath, out isFileExist, out isFileOpen);

                //excel起動
                try
                {
                    app = new Microsoft.Office.Interop.Excel.Application()
                    {
                        Visible = false,
                        DisplayAlerts = false
                    };
                }
                catch
                {
                    strErrMsg = "Excelアプリケーションの起動に失敗しました。";
                    return false;
                }
                workbooks = app.Workbooks;

                if (isFileExist == true)
                {
                    bool isBookOpen = false;
                    if (!OpenWorkbook(workbooks, strPath, false, false,
                                    out workbook, out isBookOpen, out strErrMsg))
                        return false;

                    worksheets = workbook.Worksheets;

                    //指定されたシートを探してオープン
                    for (int iRes = 1; iRes <= worksheets.Count; iRes++)
                    {
                        worksheet = worksheets[iRes];

                        if (worksheet.Name == strSheetName)
                            break;

                        Marshal.ReleaseComObject(worksheet);
                        worksheet = null;
                    }

                    //指定されたシートを探して見つからない場合は 末尾に新規作成
                    if (worksheet == null)
                    {
                        Worksheet tempWs = null;
                        try
                        {
                            tempWs = worksheets[worksheets.Count];
                            // Passing Type.Missing for Before and the last sheet for After puts
                            // the new sheet at the end of the workbook.
                            worksheet = worksheets.Add(Type.Missing, tempWs);
                        }
                        finally
                        {
                            if (tempWs != null) { Marshal.ReleaseComObject(tempWs); tempWs = null; }
                        }

                        worksheet.Name = strSheetName;
                    }
                    //見つかった場合は既存データをクリア
                    else
                    {
                        // A found sheet keeps its position, and UsedRange.Clear removes both
                        // values and formatting, so colors from an earlier export do not remain.
                        rgUsed = worksheet.UsedRange;
                        rgUsed.Clear();
                        Marshal.ReleaseComObject(rgUsed);
                        rgUsed = null;
                    }
                }
                else
                {
                    //新規のワークシートを作成
                    workbook = workbooks.Add(Type.Missing);
                    worksheets = workbook.Worksheets;
                    // A new workbook's first sheet is renamed rather than a sheet being added.
                    worksheet = worksheets[1];
                    worksheet.Name = strSheetName;
                }


                //各種データ出力 A列～D列
                cells = worksheet.Cells;
                // This is the bottom-right cell of the first array, so A1 through it matches that
                // array's size.
                range = cells[strExportDatas[0].GetLength(0), strExportDatas[0].GetLength(1)];
                rgWrite = worksheet.Range["A1", range];
                rgWrite.Value = strExportDatas[0];

                //各種データ数値化データの色設定
                int nDataCnt = strExportDatas[0].GetLength(0);

                Interior interiorTemp = null;

                // Each color is shown as a swatch in row 6, one per column from B: clrs[0] in B6,
                // clrs[1] in C6, and so on.
                for (int iClr = 0; iClr < clrs.Count; iClr++)
                {
                    rgTemp = cells[6, iClr + 2];
                    interiorTemp = rgTemp.Interior;
                    interiorTemp.Color = clrs[iClr];

                    // 毎回解放
                    Marshal.ReleaseComObject(interiorTemp);
                    interiorTemp = null;
                    Marshal.ReleaseComObject(rgTemp);
                    rgTemp = null;
                }

                Range rgTempStart, rgTempEnd, rgItemLast;
                Interior interior;
                Range rgItem;

                // 以降のループでも同じ変数を再利用
                rgTempStart = null;
                rgTempEnd = null;
                rgItemLast = null;
                interior = null;
                rgItem = null;

                // iFrm=1 から描画範囲追加
                for (int iFrm = 1; iFrm < strExportDatas.Count; iFrm++)
                {
                    try
                    {
                        // For a 5-row block after 10 used rows, nIdxStart is 11 and nIdxEnd is 15;
                        // the block's own column count sets its right edge.
                        int nIdxStart = nDataCnt + 1;
                        int nIdxEnd = nDataCnt + strExportDatas[iFrm].GetLength(0);

                        // セル（範囲）指定ユーティリティ cells
                        rgTempStart = cells[nIdxStart, 1];
                        rgTempEnd = cells[nIdxEnd, strExportDatas[iFrm].GetLength(1)];

                        // 描画
                        rgIdx = worksheet.Range[rgTempStart, rgTempEnd];
                        // The whole block is written at once; its first cell holds the marker
                        // compared below.
                        rgIdx.Value = strExportDatas[iFrm];

                        //描画範囲の色設定
                        //先頭の数値インデックスグループ
                        if (strExportDatas[iFrm][0, 0] == "$$数値データインデックス")
                        {
                            //基本色
                            rgItem = cells[nIdxStart + 1, 4];
                            interior = rgItem.Interior;
                            interior.Color = clrs[2];
                            Marshal.ReleaseComObject(interior);
                            interior = null;

                            //拡張子データ色
                            if (strExportDatas[iFrm].GetLength(0) > 2)
                            {
                                // nItems is the block's row count minus one; iItem from 1 to
                                // nItems-1 colors rows nIdxStart+2 through nIdxEnd at fraction
                                // iItem/nItems between clrs[2] and clrs[3].
                                int nItems = nIdxEnd - nIdxStart;
                                for (int iItem = 1; iItem < nItems; iItem++)
                                {
                                    rgTemp = cells[nIdxStart + iItem + 1, 4];
                                    interior = rgTemp.Interior;
                                    // Integer arithmetic: with clrs[2] = (0,0,0), clrs[3] =
                                    // (200,100,50) and nItems 4, iItem 1 gives (50,25,12); each
                                    // channel stays between the two endpoint values.
                                    interior.Color = Color.FromArgb(
                                        clrs[2].R + (clrs[3].R - clrs[2].R) * iItem / nItems,
                                        clrs[2].G + (clrs[3].G - clrs[2].G) * iItem / nItems,
                                        clrs[2].B + (clrs[3].B - clrs[2].B) * iItem / nItems);
                                    Marshal.ReleaseComObject(interior);
                                    interior = null;
                                    Marshal.ReleaseComObject(rgTemp);
                                    rgTemp = null;
                                }

                                //最終行色
                                rgItemLast = cells[nIdxEnd, 4];
                                interior = rgItemLast.Interior;
                                interior.Color = clrs[3];
                                Marshal.ReleaseComObject(interior);
                                interior = null;
                            }
                        }

                        //文字データインデックスグループ
                        else if (strExportDatas[iFrm][0, 0] == "$$文字データインデックス")
                        {
                            //基本色
                            rgItem = cells[nIdxStart + 1, 2];
                            interior = rgItem.Interior;
                            interior.Color = clrs[0];
                            Marshal.ReleaseComObject(interior);
                            interior = null;

                            //拡張子データ色
                            if (strExportDatas[iFrm].GetLength(0) > 2)
                            {
                                int nItems = nIdxEnd - nIdxStart;
                                for (int iItem = 1; iItem < nItems; iItem++)
                                {
                                    rgTemp = cells[nIdxStart + iItem + 1, 2];
                                    interior = rgTemp.Interior;
                                    interior.Color = Color.FromArgb(
                                        clrs[0].R + (clrs[1].R - clrs[0].R) * iItem / nItems,
                                        clrs[0].G + (clrs[1].G - clrs[0].G) * iItem / nItems,
                                        clrs[0].B + (clrs[1].B - clrs[0].B) * iItem / nItems);
                                    Marshal.ReleaseComObject(interior);
                                    interior = null;
                                    Marshal.ReleaseComObject(rgTemp);
                                    rgTemp = null;
                                }

                                //最終行色
                                rgItemLast = cells[nIdxEnd, 2];
                                interior = rgItemLast.Interior;
                                interior.Color = clrs[1];
                                Marshal.ReleaseComObject(interior);
                                interior = null;
                            }
                        }

                        // Blocks with any other marker are written but left uncolored; either way
                        // the next block starts below this one.
                        nDataCnt = nIdxEnd;
                    }
                    finally
                    {
                        // Releases this block's objects whether it finished or threw, before any
                        // exception reaches the outer catch.
                        if (interior != null) { Marshal.ReleaseComObject(interior); interior = null; }
                        if (rgTemp != null) { Marshal.ReleaseComObject(rgTemp); rgTemp = null; }
                        if (rgItemLast != null) { Marshal.ReleaseComObject(rgItemLast); rgItemLast = null; }
                        if (rgItem != null) { Marshal.ReleaseComObject(rgItem); rgItem = null; }
                        if (rgIdx != null) { Marshal.ReleaseComObject(rgIdx); rgIdx = null; }
                        if (rgTempEnd != null) { Marshal.ReleaseComObject(rgTempEnd); rgTempEnd = null; }
                        if (rgTempStart != null) { Marshal.ReleaseComObject(rgTempStart); rgTempStart = null; }
                    }
                }

                //シート調整
                //すべてのカラムと
                rgTemp = worksheet.Columns;
                // rgTemp and rgIdx are null after the loop, so they are reused for all columns and
                // for rows 1 to 9 and are released by the outer finally.
                rgTemp.AutoFit();
                //すべてのインデックス生データの行を隠す
                rgIdx = worksheet.Rows["1:9", Type.Missing];
                // Rows 1 to 9 are hidden, and they include the color swatches written to row 6.
                rgIdx.Hidden = true;

                //シートを上書き保存
                if (isFileExist == true)
                    workbook.Save();
                else
                    workbook.SaveAs(strPath);
            }
            catch
            {
                // An empty strExportDatas, too few colors or any Excel error ends here as false
                // with this message.
                strErrMsg = strPath + "の書込中にエラーが発生しました。";
                return false;
            }
            finally
            {
                // Ranges are released before the worksheet, the worksheet before its collection,
                // and the workbook is closed before Workbooks and the application; SetReadOnlyFile
                // runs last, also after the early false returns.
                if (rgIdx != null) { Marshal.ReleaseComObject(rgIdx); rgIdx = null; }
                if (rgTemp != null) { Marshal.ReleaseComObject(rgTemp); rgTemp = null; }
                if (rgWrite != null) { Marshal.ReleaseComObject(rgWrite); rgWrite = null; }
                if (range != null) { Marshal.ReleaseComObject(range); range = null; }
                if (rgUsed != null) { Marshal.ReleaseComObject(rgUsed); rgUsed = null; }
                if (cells != null) { Marshal.ReleaseComObject(cells); cells = null; }
                if (worksheet != null) { Marshal.ReleaseComObject(worksheet); worksheet = null; }
                if (worksheets != null) { Marshal.ReleaseComObject(worksheets); worksheets = null; }
                if (workbook != null)
                {
                    workbook.Close();
                    Marshal.ReleaseComObject(workbook);
                    workbook = null;
                }
                if (workbooks != null) { Marshal.ReleaseComObject(workbooks); workbooks = null; }
                if (app != null)
                {
                    app.DisplayAlerts = true;
                    app.Quit();
                    Marshal.ReleaseComObject(app);
                    app = null;
                }

                //ファイルを再度読み取り専用にする
                SetReadOnlyFile(strPath, isFileOpen);
            }

            // Reached only when neither the startup catch, OpenWorkbook nor the outer catch
            // returned false.
            return true;
        }
    }
}
