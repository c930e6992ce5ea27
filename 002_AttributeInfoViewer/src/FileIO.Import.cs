/*
 * Reads Excel workbooks through COM interop for the attribute viewer. It builds the path of a
 * property-set definition workbook, loads an alias list, collects the sheet names of each
 * color-index workbook in a group folder, and reads the input-value and data-index tables plus
 * their key colors from a named sheet. Each Excel-reading method starts its own hidden Excel
 * instance with alerts off and opens the workbook through OpenWorkbook. In a finally block it
 * releases the COM objects it took, innermost first, then closes the workbook and quits Excel.
 * Results come back through out parameters with integer or bool status codes and Japanese error
 * text, which ImportClrIdxAttrNames turns into Log entries.
 */
using Microsoft.Office.Interop.Excel;
using System;
using Application = Microsoft.Office.Interop.Excel.Application;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using AttributeInfoViewer.Data;

namespace AttributeInfoViewer
{
    internal partial class FileIO
    {
        #region プロパティセット定義ファイルパス取得
        /// <summary>
        /// Resolves the related-file folder from strCurDir and joins it with the name built by
        /// GetProSetDefFileName. It returns true only when Common.TryCombine yields neither -1 nor
        /// 0.
        /// </summary>
        public static bool GetProSetDefPath(string strCurDir, string strInfoFileName, out string strProSetDefPath, out string strErrMsg)
        {
            strProSetDefPath = "";
            if (!GetRelFileFolderPath(strCurDir, out string strDir, out strErrMsg))
            {
                // Appended rather than assigned, so the reason reported by GetRelFileFolderPath
                // stays in front of this summary; strProSetDefPath is left empty on this path.
                strErrMsg += "プロパティセット定義ファイルパスの取得に失敗しました。";
                return false;
            }
            // As the messages below state, -1 means the absolute path could not be built and 0
            // means it exceeds the length limit; any other value counts as success.
            switch (Common.TryCombine(strDir, GetProSetDefFileName(strInfoFileName), out strProSetDefPath, false))
            {
                case -1:
                    strErrMsg = "属性情報ファイル[" + strInfoFileName
                        + "]のプロパティセット定義ファイルの絶対パスの取得に失敗しました。";
                    return false;
                // On this path strProSetDefPath still holds the over-long combined path, which the
                // message quotes.
                case 0:
                    strErrMsg = "属性情報ファイル[" + strInfoFileName
                        + "]のプロパティセット定義ファイルパス[" + strProSetDefPath
                        + "]の文字数が制限値を超えています。";
                    return false;
                default:
                    break;
            }

            return true;
        }
        /// <summary>
        /// プロパティセット定義ファイル名取得
        /// </summary>
        /// <param name="strInfoFileName"></param>
        /// <returns></returns>
        private static string GetProSetDefFileName(string strInfoFileName)
        {
            // Example: an info file 'A.xlsx' gives 'A_プロパティセット定義.xlsx'.
            // GetFileNameWithoutExtension also drops any directory part of strInfoFileName, so
            // only the bare name is kept.
            return Path.GetFileNameWithoutExtension(strInfoFileName) + "_プロパティセット定義" + ".xlsx";
        }
        #endregion

        /// <summary>
        /// 呼称リスト読込
        /// </summary>
        /// <param name="strAliasPath"></param>
        /// <param name="objAlias"></param>
        /// <param name="strErrMsg"></param>
        /// <returns>
        /// 1：正常、0：ファイル無し、-1：エラー
        /// </returns>
        public static int ImportAliasList(string strAliasPath, out object[,] objAlias, out string strErrMsg)
        {
            // objAlias starts null and stays null on the missing-file and length-check paths, so
            // callers can test it for null before using it.
            objAlias = null;
            strErrMsg = "";
            // A missing alias file is not an error: 0 is returned with an empty message, so
            // callers can go on without alias conversion.
            if(!File.Exists(strAliasPath))
            {
                return 0;
            }
            // The length check runs before Excel is involved, so an over-long path fails without
            // opening any workbook; its message is passed back unchanged.
            if (!Common.CheckExcelPathLength(strAliasPath, out strErrMsg))
            {
                return -1;
            }
            if (!ImportExcel(strAliasPath, out objAlias, out strErrMsg))
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// 色属性でのカラーインデックスファイルの属性名リスト読込
        /// 呼称リストの変換あり
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="strCurDir"></param>
        /// <param name="strDocFileName"></param>
        /// <param name="strGrpName"></param>
        /// <param name="dictClrIdxProSetAndAttrNames"></param>
        /// <param name="logs"></param>
        /// <returns></returns>
        public static bool ImportClrIdxAttrNames(Data.XmlData xmlData, string strCurDir,
            string strDocFileName, string strGrpName,
            out Dictionary<string, List<string>> dictClrIdxProSetAndAttrNames,
            out List<Log> logs)
        {
            // The dictionary stays null when the group folder or its .xlsx files are missing, so a
            // true result does not guarantee a dictionary and callers must check for null.
            dictClrIdxProSetAndAttrNames = null;
            logs = new List<Log>();
            string strErrMsg = "";
            Log log = null;

            // This is the only early failure that is logged before any Excel work starts.
            if (!GetGrpClrIdxDir(strCurDir, strDocFileName, strGrpName, out string strClrIdxDir, out strErrMsg))
            {
                //正常動作の前提だが、ファイル名が重複しているとエラーとなる
                log = new Log() { ErrMsg = strErrMsg };
                logs.Add(log);
                return false;
            }

            //カレントフォルダ取得
            if(!Directory.Exists(strClrIdxDir))
            {
                // A group with no color-index folder counts as success with nothing read.
                return true;
            }

            //カレントフォルダ内のファイル名リストを取得
            string[] lots = Directory.GetFiles(strClrIdxDir, "*.xlsx");

            if (lots.Count() < 1)
            {
                return true;
            }

            // Created only once at least one candidate file exists.
            dictClrIdxProSetAndAttrNames = new Dictionary<string, List<string>>();

            //呼称リストを取得する
            object[,] objAlias = null;
            // If GetAliasPath fails or the alias file is absent, objAlias stays null and sheet
            // names are kept exactly as read.
            if (GetAliasPath(strCurDir, out string strAliasPath, out string strAliasFile))
            {
                // A -1 from the alias import is logged but does not stop the scan. Because any log
                // makes the method return false, the result is then false even though the
                // dictionary gets filled.
                switch (ImportAliasList(strAliasPath, out objAlias, out strErrMsg))
                {
                    case -1:
                        //エラー
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                            FileName = Path.GetFileName(strAliasPath),
                            FileType = Log.FILE_TYPE.Alias,
                            ErrMsg = strErrMsg
                        };
                        logs.Add(log);
                        break;
                    // Both 1 and 0 fall through here; on 0 objAlias stays null, so no conversion
                    // happens later.
                    default:
                        break;
                }
            }

            // Declared outside the try so the outer finally can release them even when startup
            // fails part-way.
            Application oXL = null;
            Workbooks oWBs = null;
            try
            {
                /***** Excel操作開始準備 *****/
                try
                {
                    //インスタンス生成
                    oXL = Common.CreateExcelObj();

                    //アラートを非表示
                    oXL.Visible = false;
                    // With alerts off, the hidden instance shows no dialogs that would block the
                    // scan.
                    oXL.DisplayAlerts = false;
                }
                catch
                {
                    log = new Log() { ErrMsg = "Excelアプリケーションの起動に失敗しました。" };
                    logs.Add(log);
                    // Returning from inside the outer try still runs the outer finally, which
                    // quits any Excel instance already created.
                    return false;
                }
                // The Workbooks collection is fetched once and reused for every file, so one Excel
                // instance serves the whole folder.
                oWBs = oXL.Workbooks;
                foreach (string strPath in lots)
                {
                    // Names starting with '~$' are Excel's temporary owner files for open
                    // workbooks, not color-index workbooks.
                    if (Path.GetFileName(strPath).StartsWith("~$"))
                    {
                        continue;
                    }
                    // Each workbook gets its own list, which becomes that category's dictionary
                    // value.
                    List<string> lstNames = new List<string>();
                    Workbook oWB = null;
                    Sheets oWSS = null;
                    Worksheet oWS = null;
                    try
                    {
                        // A failed open is logged and the file skipped; the finally below still
                        // runs because continue leaves the try.
                        if (!OpenWorkbook(oWBs, strPath, true, false, out oWB, out bool isFormatMissing, out strErrMsg))
                        {
                            //エラー
                            log = new Log()
                            {
                                FileName = Path.GetFileName(strPath),
                                FileType = Log.FILE_TYPE.ClrIdx,
                                ErrMsg = strErrMsg
                            };
                            logs.Add(log);
                            continue;
                        }
                        oWSS = oWB.Worksheets;
                        // Excel collections are 1-based, so j runs from 1 to Count inclusive.
                        for (int j = 1; j <= oWSS.Count; j++)
                        {
                            oWS = oWSS[j] as Worksheet;
                            lstNames.Add(oWS.Name);

                            // Each sheet is released as soon as its name is read so references do
                            // not pile up; nulling oWS keeps the finally from releasing it a
                            // second time.
                            Marshal.ReleaseComObject(oWS);
                            oWS = null;
                        }
                    }
                    catch
                    {
                        //エラー
                        log = new Log()
                        {
                            FileName = Path.GetFileName(strPath),
                            FileType = Log.FILE_TYPE.ClrIdx,
                            ErrMsg = strPath + "の読込中にエラーが発生しました。"
                        };
                        logs.Add(log);
                        // Names gathered before the error are discarded because continue skips the
                        // dictionary step; the finally still closes the workbook first.
                        continue;
                    }
                    finally
                    {
                        /***** Excel操作終了処理 *****/
                        if (oWS != null)
                        {
                            Marshal.ReleaseComObject(oWS);
                            oWS = null;
                        }
                        if (oWSS != null)
                        {
                            Marshal.ReleaseComObject(oWSS);
                            oWSS = null;
                        }
                        if (oWB != null)
                        {
                            // Close is called before ReleaseComObject because it needs the live
                            // reference.
                            oWB.Close();
                            Marshal.ReleaseComObject(oWB);
                            oWB = null;
                        }
                    }
                    // A workbook that opened but yielded no sheet names is logged and left out of
                    // the dictionary.
                    if (lstNames.Count < 1)
                    {
                        //エラー
                        log = new Log() {
                            CorrectForm = Log.CORRECT_FORM.ExtendedDataLst,
                            FileName = Path.GetFileName(strPath),
                            FileType = Log.FILE_TYPE.ClrIdx,
                            ErrMsg = "カラーインデックスファイルの全シート名が読み込めませんでした。"
                        };
                        logs.Add(log);
                    }
                    else
                    {
                        // The key is the file name without extension, with every occurrence of the
                        // delimiter plus 'カラーインデックス' removed. For example, with a delimiter of '_'
                        // the file '建物_カラーインデックス.xlsx' gives the key '建物'.
                        string strPropertyCategory =
                                Path.GetFileNameWithoutExtension(strPath)
                                .Replace(xmlData.Delimiter.ClrIdx + "カラーインデックス", "");

                        if (objAlias != null)
                        {
                            for(int j = 0; j < lstNames.Count; j++)
                            {
                                // Each sheet name is mapped to an attribute name through the alias
                                // list, using the group name and the property list that
                                // Common.GetLstProName returns for this category.
                                if(!DataConv.ConvSheetNameToAttrName(objAlias,
                                    strGrpName,
                                    Common.GetLstProName(xmlData,strPropertyCategory,strGrpName),
                                    lstNames[j],
                                    out string strOutputValue,
                                    out strErrMsg))
                                {
                                    //呼称リストからの属性名抽出失敗
                                    log = new Log()
                                    {
                                        CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                        FileName = Path.GetFileName(strAliasPath),
                                        FileType = Log.FILE_TYPE.Alias,
                                        ErrMsg = strErrMsg
                                    };
                                    // A failed conversion is logged against the alias file and the
                                    // original sheet name stays in the list.
                                    logs.Add(log);
                                }
                                else
                                {
                                    // Replaced in place, so the list still follows the workbook's
                                    // sheet order.
                                    lstNames[j] = strOutputValue;
                                }
                            }
                        }
                        // Dictionary.Add throws if two files produce the same key. No catch in
                        // this method handles that, so the exception leaves through the outer
                        // finally, which still shuts Excel down.
                        dictClrIdxProSetAndAttrNames.Add(strPropertyCategory, lstNames);
                    }
                }
            }
            finally
            {
                /***** Excel操作終了処理 *****/
                if (oWBs != null)
                {
                    // The Workbooks collection is released before Quit so no reference taken by
                    // this method remains on the instance.
                    Marshal.ReleaseComObject(oWBs);
                    oWBs = null;
                }
                if (oXL != null)
                {
                    oXL.DisplayAlerts = true;
                    oXL.Quit();
                    Marshal.ReleaseComObject(oXL);
                    oXL = null;
                }
            }
            // Any logged problem, including alias errors and single-file failures, makes the
            // result false, even though dictClrIdxProSetAndAttrNames may hold data for the files
            // that succeeded.
            if(logs.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 色属性情報ファイル(入力値)の読込み
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="strPath"></param>
        /// <param name="strSheetName"></param>
        /// <param name="objDatas"></param>
        /// <param name="clrs"></param>
        /// <param name="strErrMsg"></param>
        /// <returns>
        /// 1：正常、 0：エラー、-1：ファイル無し
        /// </returns>
        public static int ImportInputVals_ClrIdx(XmlData xmlData,string strPath, string strSheetName, out object[,] objDatas, out List<Color> clrs, out string strErrMsg)
        {
            // Return codes are 1 for success and 0 for errors. -1 is returned both for a missing
            // file and for a missing sheet.
            strErrMsg = "";
            objDatas = null;
            // clrs starts as an empty list, never null, so the final count check is always valid.
            clrs = new List<Color>();

            #region ファイル存在チェック
            // Checked before Excel is started, so a missing file costs no COM startup.
            if (!System.IO.File.Exists(strPath))
            {
                strErrMsg = strPath + "が見つかりません。";
                return -1;
            }
            #endregion

            Application oXL = null;
            Workbooks oWBs = null;
            Workbook oWB = null;
            Sheets oWSS = null;
            Worksheet oWS = null;
            Range oRgU = null;
            Range oCells = null;
            Range oRg1st = null;
            Range oRgLast = null;
            Range oTarget = null;
            Range oRgKeyClr = null;
            Interior oInterior = null;
            (int, int) t1st;
            (int, int) tLast;
            try
            {
                #region Excel操作開始
                // The inner try separates an Excel startup failure, which gets its own message,
                // from later read errors; the outer finally still cleans up either way.
                try
                {
                    //インスタンス生成
                    oXL = Common.CreateExcelObj();

                    //アラートを非表示
                    oXL.Visible = false;
                    oXL.DisplayAlerts = false;
                }
                catch
                {
                    strErrMsg = "Excelアプリケーションの起動に失敗しました。";
                    return 0;
                }
                oWBs = oXL.Workbooks;
                #endregion

                #region ファイル読込
                
                if (!OpenWorkbook(oWBs, strPath, true, false, out oWB, out bool isFormatMissing, out strErrMsg))
                {
                    return 0;
                }
                oWSS = oWB.Worksheets;
                #endregion

                // Sheets are scanned in order, and the first whose name equals strSheetName
                // exactly is kept; every other sheet is released as it is passed.
                for (int j = 1; j <= oWSS.Count; j++)
                {
                    oWS = oWSS[j] as Worksheet;
                    if (oWS.Name == strSheetName)
                    {
                        //対象のワークシートを発見
                        break;
                    }
                    else
                    {
                        Marshal.ReleaseComObject(oWS);
                        oWS = null;
                    }
                }
                // oWS is null only when no sheet matched, because each non-matching sheet is
                // nulled after release.
                if (oWS == null)
                {
                    strErrMsg = "ワークシートが存在しません";
                    return -1;
                }

                //使用範囲取得
                //空のセルも含まれている可能性があるので、その場合は、検索する必要あり
                oRgU = oWS.UsedRange;
                // The top-left corner is the first cell containing FirstItemName, searched
                // forward. The bottom-right corner is the cell found by a backward '*' search,
                // i.e. the last filled cell. If either search fails, nothing is read.
                if (!SearchTextCell(xmlData.ClrIdxItemName.FirstItemName, oRgU, XlSearchDirection.xlNext, out t1st)
                    || !SearchTextCell("*", oRgU, XlSearchDirection.xlPrevious, out tLast)
                    )
                {
                    strErrMsg = "シートのデータが正しくありません。";
                    return 0;
                }

                //セル取得
                oCells = oWS.Cells;

                //範囲選択
                oRg1st = oCells[t1st.Item1, t1st.Item2] as Range;
                oRgLast = oCells[tLast.Item1, tLast.Item2] as Range;
                oTarget = oWS.Range[oRg1st, oRgLast] as Range;

                // A one-cell range returns a scalar from Value rather than an array. That case is
                // wrapped in a 1x1 array indexed from 1, so callers index objDatas the same way as
                // a multi-cell result.
                if (oTarget.Cells.Count < 2)
                {
                    objDatas = Make2DArray(1, 1, 1, 1);
                    objDatas[1, 1] = oTarget.Value;
                }
                else
                {
                    // Excel returns multi-cell values as an object[,] indexed from 1, so
                    // objDatas[1,1] is the FirstItemName cell.
                    objDatas = (object[,])oTarget.Value;
                }

                //色取得
                for (int j = t1st.Item2 + 1; j <= t1st.Item2 + 4; j++)
                {
                    oRgKeyClr = oCells[t1st.Item1 + 5, j] as Range;
                    oInterior = oRgKeyClr.Interior;
                    // Interior.Color is an OLE BGR value returned as a double; after the cast to
                    // int, ColorTranslator.FromOle turns it into a System.Drawing.Color.
                    clrs.Add(ColorTranslator.FromOle((int)oInterior.Color));
                    // Each interior and cell is released inside the loop so only one pair is held
                    // at a time; nulling them keeps the finally from releasing them again.
                    Marshal.ReleaseComObject(oInterior);
                    oInterior = null;
                    Marshal.ReleaseComObject(oRgKeyClr);
                    oRgKeyClr = null;
                }
            }
            catch
            {
                // Any COM or cast failure after startup ends here with a generic message that
                // replaces whatever message the try had set.
                strErrMsg = strPath + "の読込中にエラーが発生しました。";
                return 0;
            }
            finally
            {
                #region Excel操作終了
                // Objects are released in reverse order of acquisition, from cell objects up to
                // the application, so no child references remain when the workbook closes and
                // Excel quits.
                if (oInterior != null)
                {
                    Marshal.ReleaseComObject(oInterior);
                    oInterior = null;
                }
                if (oRgKeyClr != null)
                {
                    Marshal.ReleaseComObject(oRgKeyClr);
                    oRgKeyClr = null;
                }
                if (oTarget != null)
                {
                    Marshal.ReleaseComObject(oTarget);
                    oTarget = null;
                }
                if (oRgLast != null)
                {
                    Marshal.ReleaseComObject(oRgLast);
                    oRgLast = null;
                }
                if (oRg1st != null)
                {
                    Marshal.ReleaseComObject(oRg1st);
                    oRg1st = null;
                }
                if (oCells != null)
                {
                    Marshal.ReleaseComObject(oCells);
                    oCells = null;
                }
                if (oRgU != null)
                {
                    Marshal.ReleaseComObject(oRgU);
                    oRgU = null;
                }
                if (oWS != null)
                {
                    Marshal.ReleaseComObject(oWS);
                    oWS = null;
                }
                if (oWSS != null)
                {
                    Marshal.ReleaseComObject(oWSS);
                    oWSS = null;
                }
                if (oWB != null)
                {
                    oWB.Close();
                    Marshal.ReleaseComObject(oWB);
                    oWB = null;
                }
                if (oWBs != null)
                {
                    Marshal.ReleaseComObject(oWBs);
                    oWBs = null;
                }
                if (oXL != null)
                {
                    oXL.DisplayAlerts = true;
                    oXL.Quit();
                    Marshal.ReleaseComObject(oXL);
                    oXL = null;
                }
                #endregion
            }
            // Reached only after the try completes normally; success still requires both the data
            // array and at least one color.
            if (objDatas == null || clrs.Count < 1)
            {
                strErrMsg = "データの読み込みに失敗しました。";
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// 色属性情報ファイル(データインデックス)の読込み
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="strPath"></param>
        /// <param name="strSheetName"></param>
        /// <param name="lstObjDatas"></param>
        /// <param name="lstClrs"></param>
        /// <param name="strErrMsg"></param>
        /// <returns>
        /// 1：正常、 0：エラー、-1：ファイル無し
        /// </returns>
        public static int ImportDataIndex_ClrIdx(XmlData xmlData, string strPath,
            string strSheetName,
            out List<object[,]> lstObjDatas,
            out List<List<Color>> lstClrs,
            out string strErrMsg)
        {
            // Reads one or two tables from the named sheet: a numeric block headed by
            // NumDataIndexItemName and a string block headed by StrDataIndexItemName. The lists
            // get one data array and one color list per block, ordered top to bottom.
            strErrMsg = "";
            // Both lists start empty, so callers receive empty lists rather than null on every
            // failure path.
            lstObjDatas = new List<object[,]>();
            lstClrs = new List<List<Color>>();

            #region ファイル存在チェック
            if (!File.Exists(strPath))
            {
                strErrMsg = strPath + "が見つかりません。";
                return -1;
            }
            #endregion

            Application oXL = null;
            Workbooks oWBs = null;
            Workbook oWB = null;
            Sheets oWSS = null;
            Worksheet oWS = null;
            Range oRgU = null;
            Range oCells = null;
            (int, int) tLastIdx;
            bool isNum;
            (int Start, int Last) tNumFirstLast;
            bool isStr;
            (int Start, int Last) tStrFirstLast;
            try
            {
                #region Excel操作開始
                try
                {
                    //インスタンス生成
                    oXL = Common.CreateExcelObj();

                    //アラートを非表示
                    oXL.Visible = false;
                    oXL.DisplayAlerts = false;
                }
                catch
                {
                    strErrMsg = "Excelアプリケーションの起動に失敗しました。";
                    return 0;
                }
                oWBs = oXL.Workbooks;
                #endregion

                #region ファイル読込
                if (!OpenWorkbook(oWBs, strPath, true, false, out oWB, out bool isFormatMissing, out strErrMsg))
                {
                    return 0;
                }
                oWSS = oWB.Worksheets;
                #endregion

                //一度、ワークシート文を回して、該当するシートを探し出す
                for (int j = 1; j <= oWSS.Count; j++)
                {
                    oWS = oWSS[j] as Worksheet;
                    if (oWS.Name == strSheetName)
                    {
                        //対象のワークシートを発見
                        break;
                    }
                    else
                    {
                        Marshal.ReleaseComObject(oWS);
                        oWS = null;
                    }
                }
                if (oWS == null)
                {
                    strErrMsg = "ワークシートが存在しません";
                    return -1;
                }

                //使用範囲取得
                //空のセルも含まれている可能性があるので、その場合は、検索する必要あり
                oRgU = oWS.UsedRange;
                
                // The last filled cell supplies the bottom row of whichever block comes last.
                if (!SearchTextCell("*", oRgU, XlSearchDirection.xlPrevious, out tLastIdx))
                {
                    strErrMsg = "シートのデータが正しくありません。";
                    return 0;
                }

                //数値か、文字列か
                isNum = SearchTextCell(xmlData.ClrIdxItemName.NumDataIndexItemName, oRgU, XlSearchDirection.xlNext, out tNumFirstLast);
                isStr = SearchTextCell(xmlData.ClrIdxItemName.StrDataIndexItemName, oRgU, XlSearchDirection.xlNext, out tStrFirstLast);

                //セル取得
                oCells = oWS.Cells;

                // With both blocks present, the upper block ends on the row just above the other
                // block's header, and the lower block runs to the last filled row. If both headers
                // sit on the same row, neither branch runs and 1 is returned with empty lists.
                if (isNum && isStr)
                {
                    if (tNumFirstLast.Start < tStrFirstLast.Start)
                    {
                        // The numeric block spans three columns, from the header column to two
                        // columns right of it. A numeric header at (4,2) with the string header at
                        // row 10 reads rows 4 to 9, columns 2 to 4.
                        lstObjDatas.Add(GetDatas_DataIdx(oWS, oCells, tNumFirstLast, (tStrFirstLast.Start - 1, tNumFirstLast.Item2 + 2)));
                        // GetClrs_DataIdx receives the header position, the block's last row, and
                        // true for numeric or false for string, matching the data call above.
                        lstClrs.Add(GetClrs_DataIdx(oCells, tNumFirstLast, tStrFirstLast.Start - 1,true));
                        // The string block is a single column, from its header row down to the
                        // last filled row.
                        lstObjDatas.Add(GetDatas_DataIdx(oWS, oCells, tStrFirstLast, (tLastIdx.Item1, tStrFirstLast.Item2)));
                        lstClrs.Add(GetClrs_DataIdx(oCells, tStrFirstLast, tLastIdx.Item1, false));
                    }
                    else if (tStrFirstLast.Start < tNumFirstLast.Start)
                    {
                        lstObjDatas.Add(GetDatas_DataIdx(oWS, oCells, tStrFirstLast, (tNumFirstLast.Start - 1, tStrFirstLast.Item2)));
                        lstClrs.Add(GetClrs_DataIdx(oCells, tStrFirstLast, tNumFirstLast.Start - 1, false));
                        lstObjDatas.Add(GetDatas_DataIdx(oWS, oCells, tNumFirstLast, (tLastIdx.Item1, tNumFirstLast.Item2 + 2)));
                        lstClrs.Add(GetClrs_DataIdx(oCells, tNumFirstLast, tLastIdx.Item1, true));
                    }
                }
                else if (isNum && !isStr)
                {
                    // With only the numeric header found, its block runs from the header down to
                    // the last filled row, three columns wide.
                    lstObjDatas.Add(GetDatas_DataIdx(oWS, oCells, tNumFirstLast, (tLastIdx.Item1, tNumFirstLast.Item2 + 2)));
                    lstClrs.Add(GetClrs_DataIdx(oCells, tNumFirstLast, tLastIdx.Item1, true));
                }
                else if (!isNum && isStr)
                {
                    lstObjDatas.Add(GetDatas_DataIdx(oWS, oCells, tStrFirstLast, (tLastIdx.Item1, tStrFirstLast.Item2)));
                    lstClrs.Add(GetClrs_DataIdx(oCells, tStrFirstLast, tLastIdx.Item1, false));
                }

                // Also reached when neither header was found, in which case both lists are empty.
                return 1;
            }
            catch
            {
                // Errors from GetDatas_DataIdx or GetClrs_DataIdx also land here, and any blocks
                // already added stay in the lists.
                strErrMsg = strPath + "の読込中にエラーが発生しました。";
                return 0;
            }
            finally
            {
                /***** Excel操作終了処理 *****/
                #region Excel操作終了
                if (oCells != null)
                {
                    // GetDatas_DataIdx releases its own range objects, so only the objects taken
                    // in this method are released here.
                    Marshal.ReleaseComObject(oCells);
                    oCells = null;
                }
                if (oRgU != null)
                {
                    Marshal.ReleaseComObject(oRgU);
                    oRgU = null;
                }
                if (oWS != null)
                {
                    Marshal.ReleaseComObject(oWS);
                    oWS = null;
                }
                if (oWSS != null)
                {
                    Marshal.ReleaseComObject(oWSS);
                    oWSS = null;
                }
                if (oWB != null)
                {
                    oWB.Close();
                    Marshal.ReleaseComObject(oWB);
                    oWB = null;
                }
                if (oWBs != null)
                {
                    Marshal.ReleaseComObject(oWBs);
                    oWBs = null;
                }
                if (oXL != null)
                {
                    oXL.DisplayAlerts = true;
                    oXL.Quit();
                    Marshal.ReleaseComObject(oXL);
                    oXL = null;
                }
                #endregion
            }
        }
        /// <summary>
        /// Reads the rectangle from the cell at tFirst to the cell at tLast into an object[,]
        /// indexed from 1; despite the element names, each tuple holds a row then a column.
        /// worksheet and cells stay owned by the caller and are not released here. There is no
        /// catch, so COM errors reach the caller's catch after the finally runs.
        /// </summary>
        private static object[,] GetDatas_DataIdx(Worksheet worksheet,
            Range cells,
            (int Start, int Last) tFirst,
            (int Start, int Last) tLast)
        {
            object[,] objDatas = null;
            Range oRg1st = null;
            Range oRgLast = null;
            Range oTarget = null;
            try
            {
                //範囲選択
                oRg1st = cells[tFirst.Start, tFirst.Last] as Range;
                oRgLast = cells[tLast.Item1, tLast.Item2] as Range;
                oTarget = worksheet.Range[oRg1st, oRgLast] as Range;

                // A block whose header is also its last cell yields a one-cell range, whose scalar
                // Value is wrapped in a 1x1 array.
                if (oTarget.Cells.Count < 2)
                {
                    objDatas = Make2DArray(1, 1, 1, 1);
                    objDatas[1, 1] = oTarget.Value;
                }
                else
                {
                    objDatas = (object[,])oTarget.Value;
                }
            }
            finally
            {
                // Only the three ranges created in this method are released, innermost first.
                if (oTarget != null)
                {
                    Marshal.ReleaseComObject(oTarget);
                    oTarget = null;
                }
                if (oRgLast != null)
                {
                    Marshal.ReleaseComObject(oRgLast);
                    oRgLast = null;
                }
                if (oRg1st != null)
                {
                    Marshal.ReleaseComObject(oRg1st);
                    oRg1st = null;
                }
            }
            // Returned after the finally has released the ranges; the array holds cell values, not
            // live cell references.
            return objDatas;
        }
    }
}
