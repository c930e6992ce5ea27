/*
 * Opens each listed workbook in one hidden Excel instance and checks that every sheet has the
 * confirmation-file layout in column A. For each workbook whose sheets all pass, it adds the
 * sheet's document-type group to lstGrpNames, and when conf is true it also keeps each sheet's
 * cell values as a 2D array keyed by path and sheet name. Problems with a single path are recorded
 * in dictPathAndErrMsg and the loop moves to the next path. An exception inside the per-file block
 * returns -2 at once; one outside it returns -1. Nested finally blocks close workbooks, advance
 * the progress bar and quit Excel on every exit path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AttributeInfoViewer.Data;
using Excel = Microsoft.Office.Interop.Excel;

namespace AttributeInfoViewer
{
    partial class FileIO
    {
        /// <summary>
        /// 確認ファイルのインポート・書類チェックを行う
        /// 戻り値：
        ///  0 : エラーメッセージあり
        ///  1 : 正常に読み込み
        /// -1 : Excelアプリケーションの起動に失敗
        /// -2 : シート取得でエラー
        /// </summary>
        internal static int ImportExcelconfirmationBooks(List<string> strPaths
                                                       , out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas
                                                       , out Dictionary<string, string> dictPathAndErrMsg
                                                       , out List<string> lstGrpNames
                                                       , FormProgress formPrg = null
                                                       , string strDocPath = null
                                                       , XmlData xmlData = null
                                                       , bool conf = false)
        {

            // The out parameters are set before anything can throw, so callers get usable,
            // possibly partial, results even on the -1 and -2 returns.
            dictPathAndDatas = new Dictionary<string, Dictionary<string, object[,]>>();
            // _ : エラーメッセージ
            dictPathAndErrMsg = new Dictionary<string, string>();

            // Holds distinct group names, at most one per workbook that passes every sheet check.
            lstGrpNames = new List<string>();

            // Declared outside the try so the finally below can release them even when creation
            // throws partway.
            Excel.Application excelApp = null;
            Excel.Workbooks workbooks = null;

            try
            {
                #region ステップ①：Excelアプリケーションの起動

                if (strDocPath == null)
                {
                    strDocPath = "";
                }
                // Column A1 of every sheet must contain this name without its extension.
                string fileName = Path.GetFileNameWithoutExtension(strDocPath);

                // Excelアプリケーション生成 (個別プロセスで起動)
                // マクロはセキュリティ設定のまま
                excelApp = Common.CreateExcelObj();
                // Hidden with alerts off so no dialog can block the automation while files are
                // opened and closed.
                excelApp.Visible = false;
                excelApp.DisplayAlerts = false;

                //Workbookコレクションの取得
                workbooks = excelApp.Workbooks;

                // プログレスバーの表示
                if (formPrg != null)
                {
                    // The maximum is the raw path count, duplicates included; the outer finally
                    // advances the bar once per iteration, even on continue, so it ends at this
                    // count.
                    formPrg.InitPrgVal(strPaths.Count);
                }

                #endregion

                foreach (var strPath in strPaths)
                {
                    try
                    {
                        #region ステップ②：ファイルの存在チェック

                        // Only paths already stored in dictPathAndDatas are skipped, and entries
                        // are stored only when conf is true.
                        if (dictPathAndDatas.ContainsKey(strPath))
                        {
                            continue;
                        }

                        // Declared outside the inner try so its finally can close and release
                        // whatever was opened.
                        Excel.Workbook workbook = null;
                        Excel.Sheets sheets = null;
                        try
                        {
                            // file名
                            string flName = Path.GetFileName(strPath);

                            // パスの存在チェック、Excelファイルかチェック
                            if (!File.Exists(strPath))
                            {
                                // continue still runs both finally blocks, so the progress bar
                                // advances for missing files too.
                                dictPathAndErrMsg.Add(strPath, flName + "が存在しません。");
                                continue;
                            }
                            if (!Common.IsExcel(strPath))
                            {
                                dictPathAndErrMsg.Add(strPath, flName + "はExcelファイルではありません。");
                                continue;
                            }

                            #endregion

                            #region ステップ③：Excelファイルの読み込み

                            // Workbook取得
                            string strErrMsg_openWorkbook;
                            Boolean isReadOnly;
                            // On failure, OpenWorkbook's own message is stored for this path and
                            // no sheet is read.
                            if (!OpenWorkbook(
                                        workbooks
                                        , strPath
                                        , true
                                        , false
                                        , out workbook
                                        , out isReadOnly
                                        , out strErrMsg_openWorkbook
                                        ))
                            {
                                dictPathAndErrMsg.Add(strPath, strErrMsg_openWorkbook);
                                continue;
                            }

                            // シートコレクション取得
                            sheets = workbook.Worksheets;
                            // Maps sheet name to that sheet's values; it is filled only when conf
                            // is true.
                            Dictionary<string, object[,]> dictSheetDatas = new Dictionary<string, object[,]>();

                            // These are reassigned for every sheet, and the finally below releases
                            // the references held when the sheet loop ends.
                            Excel.Worksheet targetSheet = null;
                            Excel.Range rangeUsed = null;
                            Excel.Range cells = null;
                            Excel.Range cellsEnd = null;
                            Excel.Range CellA1 = null;

                            #endregion

                            #region 書類種別の内容を取得・書類の読込

                            try
                            {
                                // Overwritten by each passing sheet, so the group recorded for the
                                // workbook comes from its last sheet.
                                string strDocTypeName = "";
                                bool flgDocTypeName_OK = true;

                                // Excel collections are indexed from 1.
                                for (int i = 1; i <= sheets.Count; i++)
                                {
                                    targetSheet = sheets[i];
                                    rangeUsed = targetSheet.UsedRange;

                                    //シートが空なら、終了。
                                    if (Common.IsNullOrEmpty(targetSheet.Name))
                                    {
                                        dictPathAndErrMsg.Add(strPath, "選択された" + "[" + flName + "]" + "は、確認ファイルの表形式ではありません。");
                                        flgDocTypeName_OK = false;
                                        break;
                                    }

                                    //rangeUsedの一番最後のセル座標を取得。
                                    (int, int) xyRowCol;
                                    // The found cell's row and column become the bottom-right
                                    // corner of the block read below; a sheet with no match is
                                    // rejected.
                                    if (!SearchTextCell("*", rangeUsed, Excel.XlSearchDirection.xlPrevious, out xyRowCol))
                                    {
                                        // 見つからなかった場合
                                        dictPathAndErrMsg.Add(strPath, "選択された" + "[" + flName + "]" + "のシート" + "[" + targetSheet.Name + "]" + "は、確認ファイルの表形式ではありません。");
                                        flgDocTypeName_OK = false;
                                        break;
                                    }

                                    cells = targetSheet.Cells;

                                    //A列の先頭4セルから確認ファイルの表形式かチェック。
                                    if (cells[1, 1].Value != null && cells[2, 1].Value != null && cells[3, 1].Value != null && cells[4, 1].Value != null)
                                    {
                                        if (cells[1, 1].Value.ToString().Contains(fileName)
                                            && cells[2, 1].Value.ToString().Contains("ファイル名 - オブジェクトハンドル")
                                            && cells[3, 1].Value.ToString().Contains("文字")
                                            && cells[4, 1].Value.ToString().Contains("0"))
                                        {
                                            //書類の種別を取得。
                                            if (!Common.GetTargetGrpFromCheckSheet(xmlData, targetSheet.Name, out strDocTypeName, out strErrMsg_openWorkbook))
                                            {
                                                dictPathAndErrMsg.Add(strPath, flName + "の全シートの読み込みに失敗しました。");
                                                flgDocTypeName_OK = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            dictPathAndErrMsg.Add(strPath, "選択された" + "[" + flName + "]" + "のシート" + "[" + targetSheet.Name + "]" + "は、確認ファイルの表形式ではありません。");
                                            flgDocTypeName_OK = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        dictPathAndErrMsg.Add(strPath, "選択された" + "[" + flName + "]" + "のシート" + "[" + targetSheet.Name + "]" + "は、確認ファイルの表形式ではありません。");
                                        flgDocTypeName_OK = false;
                                        break;
                                    }

                                    // シート毎にオブジェクトデータ取得
                                    if (conf)
                                    {
                                        //オブジェクトデータ
                                        object[,] obj = null;

                                        //シートの左上から一番最後のセルまでをCellA1に格納。
                                        cellsEnd = cells[xyRowCol.Item1, xyRowCol.Item2];
                                        // A rectangle from A1 to the last found cell, so leading
                                        // blank rows and columns are still included.
                                        CellA1 = targetSheet.Range["A1", cellsEnd];

                                        //セル数が1の場合はエラーとなるので分岐
                                        if (CellA1.Cells.Count < 2)
                                        {
                                            obj = Make2DArray(1, 1, 1, 1);
                                            obj[1, 1] = CellA1.Value;
                                        }
                                        else
                                        {
                                            obj = (object[,])CellA1.Value;
                                        }

                                        // Guards against adding the same sheet name twice, which
                                        // would throw.
                                        if (!dictSheetDatas.ContainsKey(targetSheet.Name))
                                        {
                                            dictSheetDatas.Add(targetSheet.Name, obj);
                                        }
                                    }
                                }
                                // Set only when no sheet triggered a break, so a workbook with any
                                // bad sheet adds no group.
                                if (flgDocTypeName_OK)
                                {
                                    if (!lstGrpNames.Contains(strDocTypeName))
                                    {
                                        lstGrpNames.Add(strDocTypeName);
                                    }
                                }
                            }
                            finally
                            {
                                // Released in reverse order of acquisition after all sheets are
                                // read or the loop breaks.
                                Common.ReleaseObject(CellA1);
                                Common.ReleaseObject(cellsEnd);
                                Common.ReleaseObject(cells);
                                Common.ReleaseObject(rangeUsed);
                                Common.ReleaseObject(targetSheet);
                            }

                            //読込対象データ保持

                            if (conf)
                            {
                                // データ未保持
                                if (dictSheetDatas == null || dictSheetDatas.Count <= 0)
                                {
                                    dictPathAndErrMsg[strPath] = flName + "の全シートの読み込みに失敗しました。";
                                    continue;
                                }

                                // データ保存
                                dictPathAndDatas.Add(strPath, dictSheetDatas);
                            }

                            #endregion
                        }
                        catch
                        { // 同一ファイルの読み込み処理多重の他、同時実行の場合も同じExcelエラー発生
                            // The indexer avoids a duplicate-key exception when a message already
                            // exists; returning here skips all remaining paths, but the finally
                            // blocks still close the workbook, update progress and quit Excel.
                            dictPathAndErrMsg[strPath] = strPath + "の読み込み中にエラーが発生しました。";
                            return -2;
                        }
                        finally
                        {
                            #region
                            // Released before the workbook so no sheet reference outlives the book
                            // that owns it.
                            Common.ReleaseObject(sheets);

                            // 新規ブック以外は保存なしで常に閉じる
                            if (workbook != null)
                            {
                                // Closing here, inside the per-file finally, keeps only one
                                // workbook open at a time.
                                workbook.Close();
                                Common.ReleaseObject(workbook);
                            }
                            #endregion
                        }
                    }
                    finally
                    {
                        #region ループ後処理

                        // 処理済みデータのプログレスバー更新
                        if (formPrg != null)
                        {
                            formPrg.UpdatePrgVal();
                        }

                        #endregion
                    }
                }
            }
            catch
            { // Excelアプリケーション生成エラー時
                // Stored under a fixed key rather than a path, so callers must look it up by this
                // name.
                dictPathAndErrMsg.Add("strErrMsg_ExcelAppStart", "Excelアプリケーションの起動に失敗しました。");
                return -1;
            }
            finally
            { // Excelアプリケーションが生成された場合

                Common.ReleaseObject(workbooks);


                //Excelアプリケーションを終了させ、アプリケーションオブジェクトを解放
                if (excelApp != null)
                {
                    // Alerts are switched back on before Quit.
                    excelApp.DisplayAlerts = true;
                    excelApp.Quit();
                    Common.ReleaseObject(excelApp);
                }

            }

            // エラーメッセージリスト返却
            if (dictPathAndErrMsg.Count > 0)
            {
                // Any recorded message gives 0, even when other workbooks loaded and their data is
                // in dictPathAndDatas.
                return 0;
            }

            return 1;
        }
    }
}
