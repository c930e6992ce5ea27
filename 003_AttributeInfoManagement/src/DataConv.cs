/*
 * Turns the cell grids of several spreadsheet-style inputs into typed records and checks them on
 * the way. The inputs are a control table, attribute-assignment condition sheets, a property set
 * definition file's list and template sheets, attribute info sheets and a check sheet. Each reader
 * first finds its heading block with a Check...Format scan, which returns the cell position next
 * to the headings or (0, 0) when nothing matches, and then walks the data rows or columns from
 * there. A problem in a single row, column or sheet becomes a Log entry and that item is skipped,
 * while a problem that makes the whole input unusable returns false with one message. The
 * control-table readers return a re-assignment flag, set when the target drawing cell holds "*",
 * and the later readers take it as a parameter and change how layers, data types and messages are
 * handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AttributeInfoManagement.Data;
using static AttributeInfoManagement.Data.AssignCondData;
using static AttributeInfoManagement.Data.CtrlData;
using static AttributeInfoManagement.Data.LstSheetData;
using static AttributeInfoManagement.Data.TplSheetData;
using static AttributeInfoManagement.DataConv;

namespace AttributeInfoManagement
{
    /// <summary>
    /// Holds only static members and no static fields, so no state is shared between calls; every
    /// result leaves through out or ref parameters or the return value. The readers depend on each
    /// other only through data, for example the header lists that GetHeadersOnInfoSheet produces
    /// are what GetProSetDefDatas_Ctrl is given. All grids are indexed from 1 up to GetLength
    /// inclusive, so a grid is expected to be 1-based, and index 0 is never read.
    /// </summary>
    internal class DataConv
    {
        /// <summary>
        /// ブロックデータのフォーマットの確認
        /// </summary>
        /// <param name="objDatas">コントロールファイルのデータの二次元配列</param>
        /// <param name="xmlData">Xmlファイルの定義データ</param>
        /// <param name="tFirst">フォーマットが正しいとき、1列目の値が最初にあるセルのrow、col</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>ブロックデータのフォーマットが正しいかどうか</returns>
        private static bool CheckCtrlFormat(object[,] objDatas, XmlData xmlData, out (int row, int col) tFirst, out string strErrMsg)
        {
            // (0, 0) is the not-found marker used by every format check in this class; it can
            // never be a real result, because scanning starts at index 1 and the returned row is
            // one below a heading, so a found position always has a row of at least 2.
            tFirst = (0, 0);
            strErrMsg = "";

            // The control table is a fixed block: the target drawing heading at (row, col), the
            // assignment condition heading two rows below it, and the three item headings side by
            // side four rows below it. The loop bounds keep row + 4 and col + 2 inside the grid.
            // Example: in a grid of 10 rows and 5 columns, row runs from 1 to 6 and col from 1 to
            // 3.
            for (int row = 1; row + 4 <= objDatas.GetLength(0); row++)
            {
                for (int col = 1; col + 2 <= objDatas.GetLength(1); col++)
                {
                    object itemTargetDwg = objDatas[row, col];
                    object itemAssignCond = objDatas[row + 2, col];
                    
                    object firstItem = objDatas[row + 4, col];
                    object secondItem = objDatas[row + 4, col + 1];
                    object thirdItem = objDatas[row + 4, col + 2];

                    // Every one of the five cells must be non-null and non-blank before its text
                    // is compared; the nesting means ToString is never called on a null cell.
                    if (itemTargetDwg != null && !Common.IsNullOrEmpty(itemTargetDwg))
                    {
                        if (itemAssignCond != null && !Common.IsNullOrEmpty(itemAssignCond))
                        {
                            if (firstItem != null && !Common.IsNullOrEmpty(firstItem))
                            {
                                if (secondItem != null && !Common.IsNullOrEmpty(secondItem))
                                {
                                    if (thirdItem != null && !Common.IsNullOrEmpty(thirdItem))
                                    {
                                        // Matching is exact, ordinal string equality against the
                                        // names configured in XmlData, so a trailing space or a
                                        // different character width in a heading leaves the block
                                        // unrecognised.
                                        if(itemTargetDwg.ToString() == xmlData.CtrlItemName.TargetDwgFileItemName && itemAssignCond.ToString() == xmlData.CtrlItemName.AssignCondFileItemName && firstItem.ToString() == xmlData.CtrlItemName.FirstItemName && secondItem.ToString() == xmlData.CtrlItemName.SecondItemName && thirdItem.ToString() == xmlData.CtrlItemName.ThirdItemName)
                                        {
                                            // The result is the cell under the target drawing
                                            // heading, which holds the drawing name; callers read
                                            // the condition file name at tFirst.row + 2 and data
                                            // rows from tFirst.row + 4. Example: headings found at
                                            // (2, 1) give (3, 1), the condition name at (5, 1) and
                                            // data from row 7, just under the item headings on row
                                            // 6.
                                            tFirst = (row + 1, col);
                                            // break only leaves the column loop; the test after
                                            // the column loop ends the row loop, so the first
                                            // match in row-major order wins even if a second block
                                            // exists further down.
                                            break;
                                        }
                                    }
                                }
                            }   
                        }
                    }
                }

                if (!tFirst.Equals((0, 0))) break;
            }

            // No block anywhere in the grid means the input is not a control table; the message
            // goes back through strErrMsg for the caller to show.
            if (tFirst.Equals((0, 0)))
            {
                strErrMsg = "対象ファイルはコントロールファイルの表形式ではありません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// コントロールファイルの整合性をチェック
        /// </summary>
        /// <param name="strProDefRelPath">プロパティセット定義ファイルのエクセルの相対パス</param>
        /// <param name="strInfoFileName">属性情報ファイル名</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>コントロールファイルの整合性チェック結果</returns>
        private static bool Check_CtrlFileIsEnabled(string strProDefRelPath, string strInfoFileName, out string strErrMsg)
        {
            strErrMsg = "";

            // An empty relative path passes without any comparison. GetCtrlDatas_Ctrl relies on
            // this for rows whose definition path it derived from the info file name, where
            // DefRelPath stays empty.
            if (string.IsNullOrEmpty(strProDefRelPath)) return true;

            // Only the file name part of the relative path is compared, case-sensitively, with the
            // name ExcelIO derives from the info file name; the folder part may be anything. A
            // mismatch rejects the whole control table, not just one row, because both readers
            // return false straight away when this check fails.
            if(System.IO.Path.GetFileName(strProDefRelPath) != ExcelIO.GetProSetDefFileName(strInfoFileName))
            {
                strErrMsg = "対象コントロールファイルは、現バージョンより前のバージョンで作成されたコントロールファイルのため、使用できません。\r\n" +
                    "コントロールファイルの作成・修正機能で作成しなおしてください。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 属性の作成・更新用のコントロールファイルのデータの取得
        /// </summary>
        /// <param name="xmlData">XMLファイルの定義情報</param>
        /// <param name="objDatas">コントロールファイルのデータの二次元配列</param>
        /// <param name="strCurDir">コントロールファイルの相対パスの起点（=エクセル定義体ファイルの配置ディレクトリ）の絶対パス</param>
        /// <param name="strTargetDwgPath">属性を付与対象とするDWGファイルの絶対パス</param>
        /// <param name="tAssignCond">属性付与対象条件設定ファイル関係の情報（行数、絶対パス）</param>
        /// <param name="ctrlDatas">属性の作成・更新の制御情報</param>
        /// <param name="bIsReasgData">対象コントロールファイルが再度付与用のエクセル定義体ファイルかどうか(作成・更新機能：false、再付与機能：true)</param>
        /// <param name="strErrMsg_False">読み込みを中断したときのエラーメッセージ</param>
        /// <param name="logs">制御情報の取得ログ（ログがある場合）</param>
        /// <returns>コントロールファイル形式のチェック結果</returns>
        public static bool GetCtrlDatas_Ctrl
            (XmlData xmlData, object[,] objDatas, string strCurDir, out string strTargetDwgPath, out (int rowNum, string strAssignCondPath) tAssignCond, out List<CtrlData_CreateCtrl> ctrlDatas, out bool bIsReasgData, out string strErrMsg_False, out List<Log> logs)
        {
            // All outputs are set before anything else so every return path, including the early
            // false returns, leaves them defined; ctrlDatas and logs are empty lists rather than
            // null, and tAssignCond is (0, "") until the condition file fully passes.
            strTargetDwgPath = "";
            tAssignCond = (0, "");
            ctrlDatas = new List<CtrlData_CreateCtrl>();
            bIsReasgData = false;
            strErrMsg_False = "";
            logs = new List<Log>();

            // log is a scratch variable; each message creates a new Log object that is added to
            // logs, so reusing the variable never overwrites an earlier entry.
            Log log = null;
            string strErrMsg = "";

            // Fatal: without the heading block no other position in the grid is known.
            // CheckCtrlFormat writes its message straight into strErrMsg_False.
            if (!DataConv.CheckCtrlFormat(objDatas, xmlData, out (int row, int col) tFirst, out strErrMsg_False))
            {
                return false;
            }

            #region タイトル列
            object objTargetDwg = objDatas[tFirst.row, tFirst.col];
            // 再付与データのコントロールファイルは対象DWGファイル名が「*」（Navisworks版の再付与データ出力が書く）
            bIsReasgData = objTargetDwg != null && objTargetDwg.ToString() == "*";
            // A blank drawing name is logged against the drawing row and reading continues.
            // strTargetDwgPath stays empty both when the name is blank and when the cell holds
            // "*", because no path is resolved in either case.
            if (objTargetDwg == null || Common.IsNullOrEmpty(objTargetDwg))
            {
                log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = tFirst.row, ErrMsg = "対象DWGファイル名が空欄です。" };
                logs.Add(log);
            }
            else if (!bIsReasgData)
            {
                // Characters are checked before the path is resolved, so GetFullPath only receives
                // text that CheckPathChar accepted. Both failures here are row logs, not fatal
                // errors, and leave strTargetDwgPath empty.
                if (!Common.CheckPathChar(objTargetDwg.ToString(), out strErrMsg, false, true))
                {
                    log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = tFirst.row, ErrMsg = strErrMsg };
                    logs.Add(log);
                }
                else
                {
                    // Relative names are resolved against strCurDir. GetFullPath's own message
                    // comes first, followed by the drawing-specific notice.
                    if (!Common.GetFullPath(strCurDir, objTargetDwg.ToString(), out strTargetDwgPath, out strErrMsg))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = tFirst.row, ErrMsg = strErrMsg + "対象DWGファイルパスの取得に失敗しました。" };
                        logs.Add(log);
                    }
                }
            }
            #endregion

            #region 属性付与条件ファイル
            // The condition file name sits two rows below the drawing name, matching the heading
            // found two rows down by CheckCtrlFormat.
            object objAssignCond = objDatas[tFirst.row + 2, tFirst.col];
            string strAssignCondFilePath;
            // In this reader a blank or badly spelled condition file name is only logged and
            // tAssignCond stays (0, ""); GetCtrlDatas_Def treats the same cases as fatal.
            if (objAssignCond == null || Common.IsNullOrEmpty(objAssignCond))
            {
                log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = tFirst.row + 2, ErrMsg = "属性付与対象条件設定が未完了です。" };
                logs.Add(log);
            }
            else
            {
                if (!Common.CheckPathChar(objAssignCond.ToString(), out strErrMsg, false, true))
                {
                    log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = tFirst.row + 2, ErrMsg = strErrMsg };
                    logs.Add(log);
                }
                else
                {
                    // From here on every failure is fatal: a name that passes the character check
                    // but cannot be resolved, whose full path is too long, or whose file cannot be
                    // opened stops the whole read. GetFullPath's message is placed first, then the
                    // condition file notice and the statement that the control file cannot be
                    // read.
                    if (!Common.GetFullPath(strCurDir, objAssignCond.ToString(), out strAssignCondFilePath, out strErrMsg))
                    {
                        strErrMsg_False = strErrMsg + "\r\n属性付与条件ファイルパスの取得に失敗しました。\r\n対象コントロールファイルは読み込めません。";
                        return false;
                    }
                    else if (!Common.CheckExcelPathLength(strAssignCondFilePath, out strErrMsg_False))
                    {
                        strErrMsg_False = strErrMsg_False + "\r\n対象コントロールファイルは読み込めません。";
                        return false;
                    }
                    else
                    {
                        // CheckFileOpen writes its own message into strErrMsg_False, so nothing is
                        // appended here.
                        if (!ExcelIO.CheckFileOpen(strAssignCondFilePath, out strErrMsg_False))
                        {
                            return false;
                        }
                        // tAssignCond is filled only after every check has passed; any earlier
                        // exit leaves it at (0, ""), which callers can test for.
                        tAssignCond = (tFirst.row + 2, strAssignCondFilePath);
                    }

                }
            }
            #endregion

            #region 属性情報管理情報
            // Data rows run from four rows below the drawing name to the last grid row. Every row
            // is examined, so any blank rows the grid contains below the table each produce a
            // blank-name log. The three columns are fixed: info file name, group name, definition
            // file path.
            for(int row = tFirst.row + 4; row <= objDatas.GetLength(0); row++)
            {
                // A fresh record is built for each row and added to ctrlDatas only when the loop
                // body reaches its end; a row skipped with continue leaves nothing behind but its
                // logs.
                CtrlData_CreateCtrl ctrlData = new CtrlData_CreateCtrl();
                ctrlData.RowNum = row;

                // The three cells are read from the columns where CheckCtrlFormat found the three
                // item headings.
                object objInfoFileName = objDatas[row, tFirst.col];
                object objGrpName = objDatas[row, tFirst.col + 1];
                object objDefRelPath = objDatas[row, tFirst.col + 2];

                string strInfoFilePath_Control = "";

                #region 属性情報ファイル名
                if (objInfoFileName == null || Common.IsNullOrEmpty(objInfoFileName))
                {
                    log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = "属性情報ファイル名が空欄です。" };
                    logs.Add(log);
                }
                else
                {
                    // SetInfoFileName receives a new list holding the rows accepted so far, typed
                    // as the base CtrlData; being a separate list, it cannot add to or remove from
                    // ctrlDatas itself. A rejection logs the row and skips it before any path work
                    // is done.
                    if (!ctrlData.SetInfoFileName(objInfoFileName.ToString(), new List<CtrlData>(ctrlDatas), out strErrMsg))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg };
                        logs.Add(log);
                        continue;
                    }

                    #region 属性情報ファイルパス取得
                    // The switch treats -1 as no absolute path and 0 as a combined path over the
                    // length limit, logging each against the row and skipping it; any other value
                    // carries on with the combined path in strInfoFilePath_Control.
                    var setType = Common.TryCombine(strCurDir, objInfoFileName.ToString(), out strInfoFilePath_Control, false);
                    switch (setType)
                    {
                        case -1:
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                FileType = Log.FILE_TYPE.Ctrl,
                                RowNum = row,
                                ErrMsg = $"属性情報ファイル[{objInfoFileName.ToString()}]の絶対パスの取得に失敗しました。",
                            };
                            logs.Add(log);
                            continue;

                        case 0:
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.CreateCtrl,
                                FileType = Log.FILE_TYPE.Ctrl,
                                RowNum = row,
                                ErrMsg = $"属性情報ファイルパス[{strInfoFilePath_Control}]の文字数が制限値を超えています。",
                            };
                            logs.Add(log);
                            continue;

                        default:
                            // A produced path is still checked against the separate Excel path
                            // limit, which is only a row log. An info file that cannot be opened,
                            // by contrast, stops the whole read with CheckFileOpen's message.
                            if (!Common.CheckExcelPathLength(strInfoFilePath_Control, out strErrMsg))
                            {
                                log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg };
                                logs.Add(log);
                                continue;
                            }
                            else
                            {
                                if (!ExcelIO.CheckFileOpen(strInfoFilePath_Control, out strErrMsg_False))
                                {
                                    return false;
                                }
                                // InfoPath is set only after the file has opened successfully, so
                                // a stored InfoPath always passed the open check.
                                ctrlData.InfoPath = strInfoFilePath_Control;
                            }
                            break;
                    }
                    #endregion

                    #region グループ名
                    // Group name problems never skip the row: a blank name is logged and GrpName
                    // stays unset, while a name CheckGrpName rejects is logged and still assigned,
                    // so in both cases the row can still be added. Like SetInfoFileName,
                    // CheckGrpName gets a separate list of the rows accepted so far.
                    if (objGrpName == null || Common.IsNullOrEmpty(objGrpName))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = "グループ名が空欄です。" };
                        logs.Add(log);
                    }
                    else
                    {
                        if (!ctrlData.CheckGrpName(objGrpName.ToString(), new List<CtrlData>(ctrlDatas), out strErrMsg))
                        {
                            log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg };
                            logs.Add(log);
                        }
                        ctrlData.GrpName = objGrpName.ToString();
                    }
                    #endregion

                    #region プロパティセット定義ファイルのエクセルの相対パス
                    // A blank definition path, or one whose characters are rejected, is logged and
                    // leaves DefRelPath empty; that empty value sends the row to the derived-path
                    // fallback below instead of skipping it. Resolution or length failures are
                    // also only logged.
                    if (objDefRelPath == null || Common.IsNullOrEmpty(objDefRelPath))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = "属性種別情報の管理・詳細設定が行なわれていません。" };
                        logs.Add(log);
                    }
                    else
                    {
                        if (!Common.CheckPathChar(objDefRelPath.ToString(), out strErrMsg, false, true))
                        {
                            log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg };
                            logs.Add(log);
                        }
                        else
                        {
                            if (!Common.GetFullPath(strCurDir, objDefRelPath.ToString(), out string strDefExcelPath, out strErrMsg))
                            {
                                log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg + "プロパティセット定義ファイルパスの取得に失敗しました。" };
                                logs.Add(log);
                            }
                            else if (!Common.CheckExcelPathLength(strDefExcelPath, out strErrMsg))
                            {
                                log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg };
                                logs.Add(log);
                            }
                            else
                            {
                                // The definition file must open; failure ends the whole read. Both
                                // the relative text, used later for the name check, and the
                                // resolved absolute path are stored on the record.
                                if (!ExcelIO.CheckFileOpen(strDefExcelPath, out strErrMsg_False))
                                {
                                    return false;
                                }
                                ctrlData.DefRelPath = objDefRelPath.ToString();
                                ctrlData.DefPath = strDefExcelPath;
                            }
                        }
                    }
                    #endregion

                    // When the table gave no usable path, ExcelIO derives one from strCurDir and
                    // the info file name. If that fails, or its length check fails, the row is
                    // skipped with the returned message followed by the skip notice; because of
                    // the short-circuit, the length check runs only when the derivation succeeded.
                    // DefRelPath stays empty on this path.
                    if (string.IsNullOrEmpty(ctrlData.DefRelPath))
                    {
                        var setType2 = ExcelIO.GetProSetDefPath(strCurDir, ctrlData.InfoFileName, out string strDefExcelPath, out strErrMsg);
                        if (!setType2 || !Common.CheckExcelPathLength(strDefExcelPath, out strErrMsg))
                        {
                            log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl,
                                RowNum = row, ErrMsg = strErrMsg + $"対象属性情報ファイル[{ctrlData.InfoFileName}]、及びその関連データの読み込みはスキップされました。" };
                            logs.Add(log);

                            continue;
                        }
                        ctrlData.DefPath = strDefExcelPath;
                    }

                    // Runs for every row that gets this far. An empty DefRelPath always passes, so
                    // only rows whose definition path came from the table are compared, and a
                    // mismatch rejects the entire table.
                    if (!Check_CtrlFileIsEnabled(ctrlData.DefRelPath, ctrlData.InfoFileName, out strErrMsg_False))
                    {
                        return false;
                    }

                    // RowNum was already set when the record was created. Rows are appended in
                    // sheet order, so ctrlDatas keeps the table's order.
                    ctrlData.RowNum = row;
                    ctrlDatas.Add(ctrlData);
                }
                #endregion
            }
            #endregion

            // True means the table as a whole was usable; row problems show up only in logs, and
            // ctrlDatas may even be empty if every row was skipped.
            return true;
        }

        /// <summary>
        /// 属性の差分検出用コントロールファイルのデータの取得
        /// </summary>
        /// <param name="xmlData">XMLファイルの定義情報</param>
        /// <param name="objDatas">データの二次元配列</param>
        /// <param name="strCurDir">コントロールファイルの相対パスの起点（=エクセル定義体ファイルの配置ディレクトリ）の絶対パス</param>
        /// <param name="strTargetDwgPath">属性を付与対象とするDWGファイルの絶対パス</param>
        /// <param name="tAssignCond">属性付与対象条件設定ファイル関係の情報（行数、絶対パス）</param>
        /// <param name="ctrlDatas">属性の作成・更新の制御情報</param>
        /// <param name="bIsReasgData">対象コントロールファイルが再度付与用のエクセル定義体ファイルかどうか</param>
        /// <param name="strErrMsg_False">読み込みを中断したときのエラーメッセージ</param>
        /// <param name="logs">制御情報の取得ログ</param>
        /// <returns>コントロールファイル形式のチェック結果</returns>
        public static bool GetCtrlDatas_Def
            (XmlData xmlData, object[,] objDatas, string strCurDir, out string strTargetDwgPath, out (int rowNum, string strAssignCondPath) tAssignCond, 
            out List<CtrlData_CreateDef> ctrlDatas, out bool bIsReasgData, out string strErrMsg_False, out List<Log> logs)
        {
            // The same output defaults as GetCtrlDatas_Ctrl. This reader is stricter: most
            // table-level problems return false at once, definition files must exist, definition
            // paths may not repeat, and an empty result is an error.
            strTargetDwgPath = "";
            tAssignCond = (0, "");
            ctrlDatas = new List<CtrlData_CreateDef>();
            bIsReasgData = false;
            strErrMsg_False = "";
            logs = new List<Log>();

            Log log = null;
            string strErrMsg = "";
            /* コントロールファイルのデータのフォーマットの確認 */
            if (!DataConv.CheckCtrlFormat(objDatas, xmlData, out (int row, int col) tFirst, out strErrMsg_False))
            {
                return false;
            }

            if (objDatas.GetLength(0) < tFirst.row)
            {
                strErrMsg_False = "コントロールファイルの見出し行以降にデータ(属性情報ファイルに関する情報)がありません。";
                return false;
            }

            #region タイトル列
            object objTargetDwg = objDatas[tFirst.row, tFirst.col];
            // 再付与データのコントロールファイルは対象DWGファイル名が「*」（Navisworks版の再付与データ出力が書く）
            bIsReasgData = objTargetDwg != null && objTargetDwg.ToString() == "*";
            // The drawing section behaves exactly as in GetCtrlDatas_Ctrl: a blank name is logged,
            // bad characters or an unresolvable path are logged, and "*" leaves strTargetDwgPath
            // empty.
            if (objTargetDwg == null || Common.IsNullOrEmpty(objTargetDwg))
            {
                log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = tFirst.row, ErrMsg = "対象DWGファイル名が空欄です。" };
                logs.Add(log);
            }
            else if (!bIsReasgData)
            {
                if (!Common.CheckPathChar(objTargetDwg.ToString(), out strErrMsg, false, true))
                {
                    log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = tFirst.row, ErrMsg = strErrMsg };
                    logs.Add(log);
                }
                else
                {
                    if (!Common.GetFullPath(strCurDir, objTargetDwg.ToString(), out strTargetDwgPath, out strErrMsg))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = tFirst.row, ErrMsg = strErrMsg + "対象DWGファイルパスの取得に失敗しました。" };
                        logs.Add(log);
                    }
                }
            }
            #endregion

            #region 属性付与条件ファイル
            object objAssignCond = objDatas[tFirst.row + 2, tFirst.col];
            string strAssignCondFilePath;
            // Here a blank condition file name is fatal. Unlike the other reader, the file is not
            // opened to test it; only the character, resolution and length checks are made.
            if (objAssignCond == null || Common.IsNullOrEmpty(objAssignCond))
            {
                strErrMsg_False = "属性付与条件ファイル名が空欄です。\r\n属性付与条件設定を行ってください。";
                return false;
            }
            else
            {
                // CheckPathChar writes directly into strErrMsg_False, so its message is returned
                // unchanged.
                if (!Common.CheckPathChar(objAssignCond.ToString(), out strErrMsg_False, false, true))
                {
                    return false;
                }
                else
                {
                    if (!Common.GetFullPath(strCurDir, objAssignCond.ToString(), out strAssignCondFilePath, out strErrMsg))
                    {
                        strErrMsg_False = strErrMsg + "\r\n属性付与条件ファイルパスの取得に失敗しました。\r\n対象コントロールファイルは読み込めません。";
                        return false;
                    }
                    else if (!Common.CheckExcelPathLength(strAssignCondFilePath, out strErrMsg_False))
                    {
                        strErrMsg_False = strErrMsg_False + "\r\n対象コントロールファイルは読み込めません。";
                        return false;
                    }
                    else
                    {
                        // As in the other reader, tAssignCond is set only after all checks have
                        // passed; any early return leaves it at (0, "").
                        tAssignCond = (tFirst.row + 2, strAssignCondFilePath);
                    }
                }
            }
            #endregion

            #region エクセル定義体ファイルのパス
            // Same fixed columns as in GetCtrlDatas_Ctrl. RowNum is assigned only when a row is
            // accepted, at the end of the chain below.
            for (int row = tFirst.row + 4; row <= objDatas.GetLength(0); row++)
            {
                CtrlData_CreateDef ctrlData = new CtrlData_CreateDef();

                object objInfoFileName = objDatas[row, tFirst.col];
                object objGrpName = objDatas[row, tFirst.col + 1];
                object objDefRelPath = objDatas[row, tFirst.col + 2];


                #region 属性情報ファイル名
                // A blank info file name is logged with a hint to complete the settings, and the
                // row is not added.
                if (objInfoFileName == null || Common.IsNullOrEmpty(objInfoFileName))
                {
                    log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, 
                        ErrMsg = "属性情報ファイル名が空欄です。属性種別情報の管理・詳細設定を行ってください。" };
                    logs.Add(log);
                }
                else
                {
                    // Rows are checked against those already accepted, passed as a separate list
                    // typed as CtrlData; a rejection logs and skips the row.
                    if (!ctrlData.SetInfoFileName(objInfoFileName.ToString(), new List<CtrlData>(ctrlDatas), out strErrMsg))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg};
                        logs.Add(log);
                        continue;
                    }

                    #region 属性情報ファイルパス取得
                    // Here both TryCombine failure values, and an over-long combined path, end the
                    // whole read. The info file is only located, never opened, in this reader.
                    var setType = Common.TryCombine(strCurDir, objInfoFileName.ToString(), out string strInfoFilePath_Control, false);
                    switch (setType)
                    {
                        case -1: 
                            strErrMsg_False = $"属性情報ファイル[{objInfoFileName.ToString()}]の絶対パスの取得に失敗しました。" +
                                $"\r\n対象コントロールファイルは読み込めません。";
                            return false;

                        case 0:
                            strErrMsg_False = $"属性情報ファイルパス[{strInfoFilePath_Control}]の文字数が制限値を超えています。" +
                                $"\r\n対象コントロールファイルは読み込めません。";
                            return false;

                        default:
                            if (!Common.CheckExcelPathLength(strInfoFilePath_Control, out strErrMsg_False))
                            {
                                strErrMsg_False = strErrMsg_False + "\r\n対象コントロールファイルは読み込めません。";
                                return false;
                            }
                            break;
                    }
                    #endregion

                    #region グループ名・プロパティセット定義ファイルのエクセルの相対パス
                    // One if/else chain: the first failing check among blank group, rejected
                    // group, blank definition path and bad path characters is logged and the row
                    // is dropped. Only when all of them pass does the final branch resolve the
                    // path and add the row. Each of these logs is also amended by
                    // AddCorrectFormToErrMsg with the re-assignment flag.
                    if (objGrpName == null || Common.IsNullOrEmpty(objGrpName))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = "グループ名が空欄です。" };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);
                    }
                    else if (!ctrlData.CheckGrpName(objGrpName.ToString(), new List<CtrlData>(ctrlDatas), out strErrMsg))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);
                    }
                    else if (objDefRelPath == null || Common.IsNullOrEmpty(objDefRelPath))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = "プロパティセット定義ファイル名が空欄です。" };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);
                    }
                    else if (!Common.CheckPathChar(objDefRelPath.ToString(), out strErrMsg, false, true))
                    {
                        log = new Log() { CorrectForm = Log.CORRECT_FORM.CreateCtrl, FileType = Log.FILE_TYPE.Ctrl, RowNum = row, ErrMsg = strErrMsg };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);
                    }
                    else
                    {
                        // Inside this branch every failure is fatal, in this order: the path
                        // cannot be resolved, its file name does not match the info file, an
                        // earlier row already used the same relative path, the file does not
                        // exist, the path is too long.
                        if (!Common.GetFullPath(strCurDir, objDefRelPath.ToString(), out string strDefExcelPath, out strErrMsg))
                        {
                            strErrMsg_False = strErrMsg + $"\r\nグループ[{objGrpName.ToString()}]のプロパティセット定義ファイルパスの取得に失敗しました。" +
                                $"\r\n対象コントロールファイルは読み込めません。";
                            return false;
                        }
                        if(!Check_CtrlFileIsEnabled(objDefRelPath.ToString(), ctrlData.InfoFileName, out strErrMsg_False))
                        {
                            return false;
                        }
                        // Duplicates are compared on the relative text exactly as written in the
                        // cell, not on the resolved path. Example: rows 7 and 9 holding the same
                        // text stop the read at row 9.
                        if (ctrlDatas.Any(c => c.DefRelPath == objDefRelPath.ToString()))
                        {
                            // This overload of AddCorrectFormToErrMsg takes the message text, the
                            // form, the re-assignment flag and a switch, and returns the amended
                            // text used as the fatal message.
                            strErrMsg_False = LogMethod.AddCorrectFormToErrMsg($"グループ間でプロパティセット定義ファイル[{strDefExcelPath}]が重複しています。" +
                                $"\r\n対象コントロールファイルは読み込めません。", Log.CORRECT_FORM.CreateCtrl, bIsReasgData, true);
                            return false;
                        }
                        // File.Exists also returns false for a path the process is not allowed to
                        // see, so that case produces the same not-found message.
                        if (!File.Exists(strDefExcelPath))
                        {
                            strErrMsg_False = LogMethod.AddCorrectFormToErrMsg($"プロパティセット定義ファイル[{strDefExcelPath}]が存在しません。" +
                                $"\r\n対象コントロールファイルは読み込めません。", Log.CORRECT_FORM.CreateCtrl, bIsReasgData, true);
                            return false;
                        }
                        if (!Common.CheckExcelPathLength(strDefExcelPath, out strErrMsg_False))
                        {
                            strErrMsg_False = strErrMsg_False + "\r\n対象コントロールファイルは読み込めません。";
                            return false;
                        }

                        // The record is filled only after every check has passed, so a half-filled
                        // record is never added. DefRelPath stored here is what the duplicate test
                        // compares for later rows.
                        ctrlData.InfoPath = strInfoFilePath_Control;
                        ctrlData.GrpName = objGrpName.ToString();
                        ctrlData.DefRelPath = objDefRelPath.ToString();
                        ctrlData.DefPath = strDefExcelPath;

                        ctrlData.RowNum = row;
                        ctrlDatas.Add(ctrlData);
                    }
                    #endregion
                }
                #endregion
            }

            // A table with no accepted rows is fatal, even though each individual row problem was
            // only logged.
            if (ctrlDatas.Count < 1)
            {
                strErrMsg_False = LogMethod.AddCorrectFormToErrMsg("コントロールファイルの、属性情報ファイルに関する情報が全行読み込めませんでした。", Log.CORRECT_FORM.CreateCtrl, bIsReasgData, true);
                return false;
            }
            #endregion
            return true;
        }

        /// <summary>
        /// 属性付与対象条件設定ファイル形式の整合性をチェック
        /// </summary>
        /// <param name="objDatas">データの二次元配列</param>
        /// <param name="xmlData">Xmlファイルの定義データ</param>
        /// <param name="tFirst">フォーマットが正しいとき、見出し行の次の行と最初の列</param>
        /// <param name="tAssignCondDefInfo">プロパティセット定義で条件を設定する場合の、プロパティセット定義名とプロパティ定義名</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>属性付与対象条件設定ファイル形式のチェック結果</returns>
        private static bool CheckAssignCondFormat(object[,] objDatas, XmlData xmlData, out (int row, int col) tFirst, out (string strProSetDefName, string strProDefName) tAssignCondDefInfo, out string strErrMsg)
        {
            // tFirst is (0, 0) when nothing is found, and tAssignCondDefInfo stays ("", "") unless
            // the definition layout is found; callers tell the two layouts apart by whether
            // tAssignCondDefInfo is empty.
            tFirst = (0, 0);
            tAssignCondDefInfo = ("", "");
            strErrMsg = "";

            #region プロパティでのフォーマットの妥当性
            // First layout: three vertically stacked cells whose text starts with the configured
            // prefixes for key list type, property set definition name and property definition
            // name. The row bound keeps row + 2 inside the grid.
            for (int row = 1; row + 2 <= objDatas.GetLength(0); row++)
            {
                for (int col = 1; col <= objDatas.GetLength(1); col++)
                {
                    object firstCellValue = objDatas[row, col];
                    object secondCellValue = objDatas[row + 1, col];
                    object thirdCellValue = objDatas[row + 2, col];

                    //プロパティセット定義でリストを設定する場合
                    if (firstCellValue != null && !Common.IsNullOrEmpty(firstCellValue))
                    {
                        if (secondCellValue != null && !Common.IsNullOrEmpty(secondCellValue))
                        {
                            if (thirdCellValue != null && !Common.IsNullOrEmpty(thirdCellValue))
                            {
                                // StartsWith with a string argument compares using the current
                                // culture; the three prefixes come from XmlData.
                                if (firstCellValue.ToString().StartsWith(xmlData.AssignCondItemName.ProSetDefTypeNotation.KeyLstType) &&
                                    secondCellValue.ToString().StartsWith(xmlData.AssignCondItemName.ProSetDefTypeNotation.ProSetDefName) && thirdCellValue.ToString().StartsWith(xmlData.AssignCondItemName.ProSetDefTypeNotation.ProDefName))
                                {
                                    // プロパティセット定義名の取得
                                    Regex regex = new Regex(xmlData.AssignCondItemName.ProSetDefTypeNotation.ProSetDefName);
                                    // The configured prefix is used as a regular expression
                                    // pattern, and Replace with a count of 1 removes only its
                                    // first match, which for text that starts with the prefix is
                                    // the prefix itself; the rest is the definition name. Any
                                    // regex metacharacters in the prefix act as pattern syntax,
                                    // not literal text.
                                    string strProSetDefName = regex.Replace(secondCellValue.ToString(), "", 1);
                                    regex = new Regex(xmlData.AssignCondItemName.ProSetDefTypeNotation.ProDefName);
                                    string strProDefName = regex.Replace(thirdCellValue.ToString(), "", 1);

                                    // Both names must be non-empty after the prefix is removed, so
                                    // a cell holding only the prefix does not make this layout.
                                    if (!string.IsNullOrEmpty(strProSetDefName) && !string.IsNullOrEmpty(strProDefName))
                                    {
                                        // The heading is searched for from three rows below the
                                        // notation block. row and col are the outer loops' own
                                        // variables, so once the heading is found, the checks
                                        // after each loop end every level of the scan together.
                                        row += 3;

                                        for (; row <= objDatas.GetLength(0); row++)
                                        {
                                            for (; col <= objDatas.GetLength(1); col++)
                                            {
                                                if (objDatas[row, col] != null && !Common.IsNullOrEmpty(objDatas[row, col]))
                                                {
                                                    if (objDatas[row, col].ToString() == xmlData.AssignCondItemName.FirstItemName)
                                                    {
                                                        // As in the other layouts, tFirst is the row under
                                                        // the heading. The definition names are stored only
                                                        // together with a found heading, so a notation block
                                                        // without a heading below it leaves both outputs
                                                        // empty.
                                                        tFirst = (row + 1, col);
                                                        tAssignCondDefInfo = (strProSetDefName, strProDefName);
                                                        break;
                                                    }   
                                                }   
                                            }

                                            if (!tFirst.Equals((0, 0))) break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (!tFirst.Equals((0, 0))) break;
                }

                if (!tFirst.Equals((0, 0))) break;
            }
            #endregion



            #region リストでのフォーマットの妥当性
            // Second layout, tried only when the first found nothing: three side-by-side headings
            // that must match the configured item names exactly; col + 2 is kept inside the grid.
            if (tFirst.Equals((0, 0)))
            {
                for (int row = 1; row <= objDatas.GetLength(0); row++)
                {
                    for(int col = 1; col + 2 <= objDatas.GetLength(1); col++)
                    {
                        object firstCellValue = objDatas[row, col];
                        object secondCellValue = objDatas[row, col + 1];
                        object thirdCellValue = objDatas[row, col + 2];

                        if (firstCellValue != null && !Common.IsNullOrEmpty(firstCellValue))
                        {
                            if (secondCellValue != null && !Common.IsNullOrEmpty(secondCellValue))
                            {
                                if (thirdCellValue != null && !Common.IsNullOrEmpty(thirdCellValue))
                                {
                                    if (firstCellValue.ToString() == xmlData.AssignCondItemName.FirstItemName
                                        && secondCellValue.ToString() == xmlData.AssignCondItemName.SecondItemName && thirdCellValue.ToString() == xmlData.AssignCondItemName.ThirdItemName)
                                    {
                                        tFirst = (row + 1, col);
                                        break;
                                    }
                                }
                            }   
                        }   
                    }

                    if (!tFirst.Equals((0, 0))) break;
                }

                if (tFirst.Equals((0, 0)))
                {
                    strErrMsg = "対象シートは属性付与条件ファイルシートの表形式ではありません。";
                    return false;
                }
            }
            #endregion

            // The heading must not be on the last grid row. The column minimum then depends on the
            // layout: the list layout needs GetLength(1) of at least tFirst.col + 12, the
            // definition layout at least tFirst.col + 10. Example: a list-layout heading in column
            // 2 needs at least 14 columns.
            if (objDatas.GetLength(0) < tFirst.row)
            {
                strErrMsg = "見出し行以降のデータがありません。";
                return false;
            }
            else if ((tAssignCondDefInfo.Equals(("", "")) && objDatas.GetLength(1) < tFirst.col + 12)
                || (!tAssignCondDefInfo.Equals(("", "")) && objDatas.GetLength(1) < tFirst.col + 10))
            {
                strErrMsg = "属性付与条件シートに必要なデータの列がありません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 属性付与対象条件ファイルから、属性情報ファイルシートに紐づける属性付与条件の取得
        /// </summary>
        /// <param name="dictSheetAndDatas">属性付与対象条件ファイルのシートごとの二次元配列</param>
        /// <param name="xmlData">Xmlファイルの定義情報</param>
        /// <param name="bIsReasgData">再付与データかどうか</param>
        /// <param name="bRemoveCond_ObjTypesCount0">スキップへ移行する属性付与対象条件設定の削除（属性付与対象オブジェクト型が取得できない場合）</param>
        /// <param name="dictGrpAndAssignData">シートごとの属性付与条件</param>
        /// <param name="logs">取得ログ</param>
        /// <returns>属性付与条件の取得の成否</returns>
        public static bool GetAssignCondDatas(Dictionary<string, object[,]> dictSheetAndDatas, XmlData xmlData, bool bIsReasgData, bool bRemoveCond_ObjTypesCount0,
            out Dictionary<string, (Dictionary<string, List<AssignCondData>> dictAssignCond, CtrlData.ASSIGN_COND_TYPE assignCondType, (string strProSetDef, string strPropDef) tAssignCondDefInfo)> 
            dictGrpAndAssignData, out List<Log> logs)
        {
            // The result per sheet name holds the conditions keyed by the first-column value, the
            // layout used, and the definition names, which are empty for the layer layout.
            dictGrpAndAssignData = new Dictionary<string, (Dictionary<string, List<AssignCondData>>, CtrlData.ASSIGN_COND_TYPE, (string strProSetDef, string strPropDef))>();
            logs = new List<Log>();

            foreach (var setInfoForEachSheet in dictSheetAndDatas)
            {
                string strSheetName = setInfoForEachSheet.Key;
                object[,] objAssignConds = setInfoForEachSheet.Value;

                #region フォーマットの整合性チェック
                // A sheet that fails the format check is logged with its name and skipped; the
                // remaining sheets are still read.
                if (!DataConv.CheckAssignCondFormat(objAssignConds, xmlData, out (int row, int col) tFirst, out (string strProSetDefName, string strProDefName) tAssignCondDefInfo, out string strErrMsg))
                {
                    Log log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                        FileType = Log.FILE_TYPE.AssignCond,
                        SheetName = strSheetName,
                        ErrMsg = strErrMsg
                    };
                    logs.Add(log);

                    continue;
                }
                #endregion

                #region 属性付与対象条件マスタデータ取得
                // The layer layout is the default. A sheet in the definition layout is read as
                // such only for normal data; for re-assignment data its definition names are
                // cleared and it is read as a layer sheet, so its stored tuple shows ("", "").
                ASSIGN_COND_TYPE assignCondType = ASSIGN_COND_TYPE.Lyr;
                if (!tAssignCondDefInfo.Equals(("", "")))
                {
                    if (!bIsReasgData)
                    {
                        assignCondType = ASSIGN_COND_TYPE.ProSetDef;
                    }
                    else tAssignCondDefInfo = ("", "");
                }

                Dictionary<string, List<AssignCondData>> dictAssignCond = new Dictionary<string, List<AssignCondData>>();
                switch (assignCondType)
                {
                    case ASSIGN_COND_TYPE.Lyr:
                        // Rows are read in groups that share the key in the first column. Rows
                        // with a blank key outside a group are skipped silently, unlike the
                        // definition layout, which logs them.
                        for (int row = tFirst.row; row <= objAssignConds.GetLength(0); row++)
                        {
                            if (objAssignConds[row, tFirst.col] == null || Common.IsNullOrEmpty(objAssignConds[row, tFirst.col]))
                            {
                                continue;
                            }

                            string assignCondKey = objAssignConds[row, tFirst.col].ToString();

                            // A key seen again after a different key reuses its existing list, so
                            // non-adjacent rows with the same key end up in one entry. The list is
                            // a reference, so rows added to a reused list show up in the
                            // dictionary without adding it again.
                            List<AssignCondData> assignCondDatas = null;
                            if (dictAssignCond.ContainsKey(assignCondKey))
                            {
                                assignCondDatas = dictAssignCond[assignCondKey];
                            }
                            else assignCondDatas = new List<AssignCondData>();

                            // This inner loop moves the outer row variable through the current
                            // group and stops after a row whose next row has a different,
                            // non-blank key; a blank or whitespace-only next key does not end the
                            // group. Example: keys A, A, blank, A, B put rows 1 to 4 into A, the
                            // blank row included, and the outer row++ then starts B at row 5.
                            for (; row <= objAssignConds.GetLength(0); row++)
                            {
                                bool bToExitFor = false;
                                // The finally block also runs on the goto statements inside
                                // try, so the end-of-group check is made for every row, including
                                // rejected ones.
                                try
                                {
                                    // A false result, which means a blank layer, drops only this
                                    // row. Its logs are still kept, and the finally block still
                                    // decides whether the group ends here.
                                    if (!GetAssignCondData(xmlData, objAssignConds, row, tFirst.col, assignCondType, bIsReasgData, out AssignCondData assignCondData, out List<Log> logs_GetData))
                                    {
                                        // ChangeAll is called with the sheet name on the logs
                                        // returned for this row before they are merged into the
                                        // sheet-level list.
                                        LogMethod.ChangeAll(logs_GetData, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, strSheetName, 0, 0, "", false);
                                        logs.AddRange(logs_GetData);
                                        goto GroupEndCheck;
                                    }

                                    if (logs_GetData.Count > 0)
                                    {
                                        LogMethod.ChangeAll(logs_GetData, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, strSheetName, 0, 0, "", false);
                                        logs.AddRange(logs_GetData);
                                    }


                                    // With bRemoveCond_ObjTypesCount0 set, a row that produced no
                                    // object types is logged and dropped; without it such a row is
                                    // kept with an empty TargetObjs.
                                    if (bRemoveCond_ObjTypesCount0 && assignCondData.TargetObjs.Count < 1)
                                    {
                                        Log log = new Log()
                                        {
                                            CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                            FileType = Log.FILE_TYPE.AssignCond,
                                            SheetName = strSheetName,
                                            RowNum = row,
                                            ErrMsg = "対象オブジェクト型が取得できませんでした。",
                                        };
                                        logs.Add(log);

                                        goto GroupEndCheck;
                                    }

                                    // Normal data merges rows that share the wildcard flag and
                                    // layer. Re-assignment data ignores layers and folds every row
                                    // of the key into the first entry, so each key ends with a
                                    // single entry holding the union of object types.
                                    if (!bIsReasgData)
                                    {
                                        AddAssignCondData(assignCondData, assignCondDatas);
                                    }
                                    else
                                    {
                                        if (assignCondDatas.Count > 0)
                                        {
                                            foreach (var addTargetObjType in assignCondData.TargetObjs)
                                            {
                                                if (!assignCondDatas[0].TargetObjs.Contains(addTargetObjType))
                                                {
                                                    assignCondDatas[0].TargetObjs.Add(addTargetObjType);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            assignCondDatas.Add(assignCondData);
                                        }
                                    }
                                }
                                finally
                                {
                                    // Only a next row inside the grid whose key is non-blank and
                                    // different from this group's key ends the group. On the last
                                    // grid row the inner loop's own condition ends it instead.
                                    if (row + 1 <= objAssignConds.GetLength(0))
                                    {
                                        if (objAssignConds[row + 1, tFirst.col] != null && !Common.IsNullOrWhiteSpace(objAssignConds[row + 1, tFirst.col]))
                                        {
                                            if (objAssignConds[row + 1, tFirst.col].ToString() != assignCondKey)
                                            {
                                                bToExitFor = true;
                                            }   
                                        }
                                    }
                                }
                            GroupEndCheck:
                                if (bToExitFor) break;
                            }

                            // Only a new key with at least one kept row is added; a key whose rows
                            // were all dropped leaves no entry, and a reused key is already
                            // present.
                            if (assignCondDatas.Count > 0 && !dictAssignCond.ContainsKey(assignCondKey))
                            {
                                dictAssignCond.Add(assignCondKey, assignCondDatas);
                            }
                        }
                        break;
                    case ASSIGN_COND_TYPE.ProSetDef:
                        // Definition layout: each row stands alone, and a blank key is logged as
                        // an error rather than treated as a separator.
                        for (int row = tFirst.row; row <= objAssignConds.GetLength(0); row++)
                        {
                            if (objAssignConds[row, tFirst.col] == null || Common.IsNullOrEmpty(objAssignConds[row, tFirst.col]))
                            {
                                Log log = new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                    FileType = Log.FILE_TYPE.AssignCond,
                                    SheetName = strSheetName,
                                    RowNum = row,
                                    ErrMsg = "属性種別欄が空欄です。",
                                };
                                logs.Add(log);

                                continue;
                            }

                            string assignCondKey = objAssignConds[row, tFirst.col].ToString();

                            // The re-assignment flag is passed as false; GetAssignCondData uses
                            // that flag only inside the layer layout, so here object types are
                            // read from the column right after the key.
                            if (!GetAssignCondData(xmlData, objAssignConds, row, tFirst.col, assignCondType, false, out AssignCondData assignCondData, out List<Log> logs_GetData))
                            {
                                LogMethod.ChangeAll(logs_GetData, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, strSheetName, 0, 0, "", false);
                                logs.AddRange(logs_GetData);
                                continue;
                            }
                            else
                            {
                                if (logs_GetData.Count > 0)
                                {
                                    LogMethod.ChangeAll(logs_GetData, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, strSheetName, 0, 0, "", false);
                                    logs.AddRange(logs_GetData);
                                }
                            }

                            if (bRemoveCond_ObjTypesCount0 && assignCondData.TargetObjs.Count < 1)
                            {
                                Log log = new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                                    FileType = Log.FILE_TYPE.AssignCond,
                                    SheetName = strSheetName,
                                    RowNum = row,
                                    ErrMsg = "対象オブジェクト型が取得できませんでした。",
                                };
                                logs.Add(log);

                                continue;
                            }

                            List<AssignCondData> assignCondDatas = new List<AssignCondData>() { assignCondData };

                            // Repeated keys merge their object types into the first entry, and
                            // Distinct then removes repeats. Each key therefore keeps a list with
                            // exactly one condition in this layout.
                            if (dictAssignCond.ContainsKey(assignCondKey))
                            {
                                AssignCondData targetAssignCondData = dictAssignCond[assignCondKey].First();
                                targetAssignCondData.TargetObjs.AddRange(assignCondData.TargetObjs);
                                targetAssignCondData.TargetObjs = targetAssignCondData.TargetObjs.Distinct().ToList();
                            }
                            else
                            {
                                dictAssignCond.Add(assignCondKey, assignCondDatas);
                            }
                        }
                        break;
                    default: continue;
                }

                // A sheet with no surviving condition is left out of the result entirely, so
                // callers see only sheets that produced at least one entry.
                if (dictAssignCond.Count > 0)
                {
                    dictGrpAndAssignData.Add(strSheetName, (dictAssignCond, assignCondType, tAssignCondDefInfo));
                }
                #endregion
            }

            // Failure only when no sheet produced any condition; otherwise true, even when logs
            // were collected.
            if (dictGrpAndAssignData.Count < 1)
            {
                Log log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.AssignCondSetting,
                    FileType = Log.FILE_TYPE.AssignCond,
                    ErrMsg = "全シートに不備があります。",
                };
                logs.Add(log);

                return false;
            }

            return true;
        }

        /// <summary>
        /// 属性付与対象条件ファイルから、属性付与条件を取得
        /// </summary>
        /// <param name="xmlData">Xmlファイルの定義情報</param>
        /// <param name="objDatas">属性付与対象条件ファイルの二次元配列</param>
        /// <param name="nRowNum">取得元の行番号</param>
        /// <param name="nFirstCol">属性付与対象条件の取得開始列番号</param>
        /// <returns>取得結果</returns>
        private static bool GetAssignCondData(XmlData xmlData, object[,] objDatas, int nRowNum, int nFirstCol, ASSIGN_COND_TYPE assignCondType, bool bIsReasgData,
            out AssignCondData assignCondData, out List<Log> logs)
        {
            // Builds one condition from one row. From the key column k: in normal layer data k + 1
            // is the wildcard classification and k + 2 the layer, followed by object types; in
            // re-assignment layer data those two columns are skipped; in the definition layout
            // object types start at k + 1.
            assignCondData = new AssignCondData();
            logs = new List<Log>();

            int nCol = nFirstCol + 1;

            if(assignCondType == ASSIGN_COND_TYPE.Lyr)
            {
                if (!bIsReasgData)
                {
                    // The classification cell is optional; a value SetIsWildcard rejects is
                    // logged, but reading continues and the row can still succeed.
                    if (objDatas[nRowNum, nCol] != null && !Common.IsNullOrEmpty(objDatas[nRowNum, nCol]))
                    {
                        //区分列では、レイヤ名"未指定"のデフォルト条件設定の対応のための、補助項目列<\*>を使用
                        if (!assignCondData.SetIsWildcard(objDatas[nRowNum, nCol].ToString()))
                        {
                            Log log = new Log() { CorrectForm = Log.CORRECT_FORM.AssignCondSetting, FileType = Log.FILE_TYPE.AssignCond, RowNum = nRowNum, ErrMsg = "区分欄が正しくありません。" };
                            logs.Add(log);
                        }
                    }
                    // nCol moves past the classification column whether or not it was filled, so
                    // the layer is always read from k + 2.
                    nCol++;
                    
                    // The layer is required, and a blank layer is the only case in which this
                    // method returns false.
                    if (objDatas[nRowNum, nCol] == null || Common.IsNullOrEmpty(objDatas[nRowNum, nCol]))
                    {
                        Log log = new Log() { CorrectForm = Log.CORRECT_FORM.AssignCondSetting, FileType = Log.FILE_TYPE.AssignCond, RowNum = nRowNum, ErrMsg = "レイヤ名が空欄です。" };
                        logs.Add(log);

                        return false;
                    }
                    assignCondData.Lyr = objDatas[nRowNum, nCol].ToString();
                    nCol++;
                }
                else nCol += 2;
            }

            #region オブジェクト型
            List<AssignCondData.OBJ_TYPE> objTypes = new List<AssignCondData.OBJ_TYPE>();
            // Every remaining cell in the row up to the last grid column is read as an object
            // type; blank cells are skipped, so gaps between types are allowed. Example: with k =
            // 2 in normal layer data, types are read from column 5 onward.
            while (nCol <= objDatas.GetLength(1))
            {
                if (objDatas[nRowNum, nCol] != null && !Common.IsNullOrEmpty(objDatas[nRowNum, nCol]))
                {
                    AssignCondData.OBJ_TYPE objType = AssignCondData.ConvertObjType(xmlData, objDatas[nRowNum, nCol].ToString());
                    // ConvertObjType returning None marks text it does not recognise; that cell is
                    // logged with its column and ignored, and the row still succeeds, possibly
                    // with no types at all.
                    if (objType == OBJ_TYPE.None)
                    {
                        Log log = new Log() { CorrectForm = Log.CORRECT_FORM.AssignCondSetting, FileType = Log.FILE_TYPE.AssignCond, RowNum = nRowNum, ColNum = nCol, ErrMsg = "入力に不備があります。" };
                        logs.Add(log);
                    }
                    else objTypes.Add(objType);
                }
                nCol++;
            }
            // TargetObjs is the list built in this call, so later merges in callers that append to
            // it change this condition's own list.
            assignCondData.TargetObjs = objTypes;
            assignCondData.RowNum = nRowNum;
            #endregion

            // Returns true even when cells were logged; callers tell warnings from failure by the
            // return value and inspect logs separately.
            return true;
        }

        /// <summary>
        /// 表のデータに記された属性付与対象条件を付与対象レイヤ名で同条件同士まとめながら属性付与対象条件のリストに登録
        /// </summary>
        /// <param name="addAssignCond">表のデータ上データ1行から作成された属性付与対象条件</param>
        /// <param name="assignCondDatas">属性付与対象条件のリスト</param>
        private static void AddAssignCondData(AssignCondData addAssignCond, List<AssignCondData> assignCondDatas)
        {
            // A row joins an existing condition only when both the wildcard flag and the layer
            // text match; the layer comparison is exact and case-sensitive.
            AssignCondData? joinCond = assignCondDatas
                .Where(a => a.IsWildcard == addAssignCond.IsWildcard && a.Lyr == addAssignCond.Lyr)
                .FirstOrDefault();

            if (joinCond != null)
            {
                // Union in place: types not yet present are appended to the existing condition's
                // list in row order and repeats are skipped; the incoming condition object is not
                // stored.
                foreach (var addTargetObjType in addAssignCond.TargetObjs)
                {
                    if (!joinCond.TargetObjs.Contains(addTargetObjType))
                    {
                        joinCond.TargetObjs.Add(addTargetObjType);
                    }
                }
            }
            else
            {
                // Otherwise the incoming condition object itself is stored, not a copy, and later
                // rows with the same flag and layer extend its TargetObjs.
                assignCondDatas.Add(addAssignCond);
            }
        }

        /// <summary>
        /// 属性情報のシートと属性付与条件のシートの過不足をチェック
        /// </summary>
        /// <param name="strInfoSheetNames">属性情報のシートのリスト</param>
        /// <param name="strCondAttrTypes">属性付与条件のシートのリスト</param>
        /// <param name="logs">過不足のログ</param>
        /// <returns>過不足がないかどうか</returns>
        public static bool CheckDiffsInfoAndAssignCond(List<string> strInfoSheetNames, List<string> strCondAttrTypes, out List<Log> logs)
        {
            logs = new List<Log>();

            // Two passes of set difference: info sheets with no conditions, then condition sheets
            // with no info sheet. Each missing name gives one log. Example: info sheets {A, B} and
            // conditions {B, C} log A in the first pass and C in the second.
            foreach (string sheet in strInfoSheetNames)
            {
                if (!strCondAttrTypes.Contains(sheet))
                {
                    Log log = new Log() { CorrectForm = Log.CORRECT_FORM.AssignCondSetting, FileType = Log.FILE_TYPE.AssignCond, ErrMsg = $"属性種別[{sheet}]の属性付与条件が設定されていません。" };
                    logs.Add(log);
                }
            }

            foreach (string sheet in strCondAttrTypes)
            {
                if (!strInfoSheetNames.Contains(sheet))
                {
                    Log log = new Log() { CorrectForm = Log.CORRECT_FORM.AssignCondSetting, FileType = Log.FILE_TYPE.AssignCond, ErrMsg = $"属性種別[{sheet}]の属性付与条件の対象属性情報ファイルシートがありません。" };
                    logs.Add(log);
                }
            }

            // True only when both lists hold the same names, in any order.
            if (logs.Count > 0) return false;
            return true;
        }

        /// <summary>
        /// キーリストファイルのリストシート部分のフォーマットの確認
        /// </summary>
        /// <param name="objDatas">データの二次元配列</param>
        /// <param name="xmlData">Xmlファイルの定義データ</param>
        /// <param name="tFirst">フォーマットが正しいとき、1列目の値が最初にあるセルのrow、col</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>フォーマットが正しいかどうか</returns>
        private static bool CheckLstSheetFormat(object[,] objDatas, XmlData xmlData, out (int row, int col) tFirst, out string strErrMsg)
        {
            tFirst = (0, 0);
            strErrMsg = "";

            // Finds the list sheet heading as two side-by-side cells matching the configured names
            // exactly; the first match in row-major order wins, and col + 1 is kept inside the
            // grid.
            for (int row = 1; row <= objDatas.GetLength(0); row++)
            {
                for(int col = 1; col + 1 <= objDatas.GetLength(1); col++)
                {
                    object firstItem = objDatas[row, col];
                    object secondItem = objDatas[row, col + 1];

                    if (firstItem != null && !Common.IsNullOrEmpty(firstItem))
                    {
                        if (secondItem != null && !Common.IsNullOrEmpty(secondItem))
                        {
                            if (firstItem.ToString() == xmlData.ProSetDefItemName.LstSheetItemName.FirstItemName && secondItem.ToString() == xmlData.ProSetDefItemName.LstSheetItemName.SecondItemName)
                            {
                                tFirst = (row + 1, col);
                                break;
                            }   
                        }
                    }   
                }
                if (!tFirst.Equals((0, 0))) break;
            }

            // tFirst is the row below the heading, so a heading on the last grid row leaves no
            // data rows and is rejected.
            if (tFirst.Equals((0, 0)))
            {
                strErrMsg = "対象シートはプロパティセット定義ファイルのリストシートの表形式ではありません。";
                return false;
            }
            else if(objDatas.GetLength(0) < tFirst.row)
            {
                strErrMsg = "見出し行以降のデータがありません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// プロパティセット定義ファイルのリストシートから、属性種別・プロパティ管理名とその詳細情報の取得
        /// </summary>
        /// <param name="xmlData">Xmlファイルの定義情報</param>
        /// <param name="dictSheetAndDatas">プロパティセット定義ファイルの全データ</param>
        /// <param name="lstSheetDatas">取得したプロパティセット定義ファイルのリストシートデータ</param>
        /// <param name="logs">シートに不備が見つかったときのログ（処理が正常に完了した場合にも、生成されうることがある）</param>
        /// <returns>プロパティセット定義ファイルのリストシートから属性種別・プロパティ管理名とその詳細情報取得処理の成否</returns>
        public static bool GetLstSheetDatas(XmlData xmlData,
            Dictionary<string, object[,]> dictSheetAndDatas, out List<LstSheetData> lstSheetDatas, out List<Log> logs)
        {
            lstSheetDatas = new List<LstSheetData>();
            logs = new List<Log>();

            #region リストシート命名チェック
            // The list sheet is found by its configured name as the dictionary key; if it is
            // absent, nothing else is read.
            if (!dictSheetAndDatas.ContainsKey(xmlData.ProSetDefItemName.LstSheetName))
            {
                Log log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = "リストシートがありません。",
                };
                logs.Add(log);

                return false;
            }
            #endregion


            object[,] objDatas = dictSheetAndDatas[xmlData.ProSetDefItemName.LstSheetName];

            // A format failure is fatal and logged with the list sheet name.
            if (!CheckLstSheetFormat(objDatas, xmlData, out (int row, int col) tFirst, out string strErrMsg))
            {
                Log log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    SheetName = xmlData.ProSetDefItemName.LstSheetName,
                    ErrMsg = strErrMsg,
                };
                logs.Add(log);

                return false;
            }

            // Every row below the heading to the end of the grid is read, with the attribute type
            // in the first column and the branch number in the second; a row with either cell
            // blank, blank trailing rows included, is logged as incomplete.
            for (int row = tFirst.row; row <= objDatas.GetLength(0); row++)
            {
                object attrTypeItem = objDatas[row, tFirst.col];
                object branchNumItem = objDatas[row, tFirst.col + 1];

                if (attrTypeItem != null && !Common.IsNullOrEmpty(attrTypeItem) && branchNumItem != null && !Common.IsNullOrEmpty(branchNumItem))
                {
                    LstSheetData lstSheetData = new LstSheetData();

                    // Setting receives both texts and the row number; when it returns false the
                    // row is logged as incomplete.
                    if (lstSheetData.Setting(attrTypeItem.ToString(), branchNumItem.ToString(), row))
                    {
                        // For a repeated attribute type the first row is kept and every later one
                        // is logged.
                        LstSheetData? knownLstSheetData = lstSheetDatas.FirstOrDefault(l => l.AttrType == lstSheetData.AttrType);
                        if (knownLstSheetData != null)
                        {
                            Log log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                FileType = Log.FILE_TYPE.ProSetDef,
                                SheetName = xmlData.ProSetDefItemName.LstSheetName,
                                RowNum = row,
                                ErrMsg = $"属性種別[{lstSheetData.AttrType}]が重複しています。",
                            };
                            logs.Add(log);
                        }
                        else
                        {
                            lstSheetDatas.Add(lstSheetData);
                        }
                    }
                    else
                    {
                        Log log = new Log() { CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo, FileType = Log.FILE_TYPE.ProSetDef, SheetName = xmlData.ProSetDefItemName.LstSheetName, RowNum = row, ErrMsg = "入力に不備があります。" };
                        logs.Add(log);
                    }
                }
                else
                {
                    Log log = new Log() { CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo, FileType = Log.FILE_TYPE.ProSetDef, SheetName = xmlData.ProSetDefItemName.LstSheetName, RowNum = row, ErrMsg = "入力に不備があります。" };
                    logs.Add(log);
                }
            }

            // Only an empty result is a failure; the row logs above do not by themselves turn the
            // result false.
            if (lstSheetDatas.Count < 1)
            {
                Log log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef, SheetName = xmlData.ProSetDefItemName.LstSheetName,
                    ErrMsg = "全行に入力不備があります。",
                };
                logs.Add(log);

                return false;
            }

            return true;
        }

        /// <summary>
        /// パターンの取得及びプロパティセット定義ファイルのフォーマットに当てはめて出力
        /// </summary>
        /// <param name="xmlData">Xmlファイルの定義情報</param>
        /// <param name="dictSheetAndDatas">プロパティセット定義ファイルのデータ</param>
        /// <param name="dictInfoSheetAndHeaders">属性情報ファイルシートごとの見出し項目名</param>
        /// <param name="bIsReasgData">再付与データかどうか</param>
        /// <param name="lstSheetDatas">リストシートのデータ</param>
        /// <param name="dictTplSheetAndData">テンプレートシートごとの各列のデータ</param>
        /// <param name="logs">取得ログ</param>
        /// <returns>処理の成否</returns>
        public static bool GetProSetDefDatas_Ctrl(XmlData xmlData,
            Dictionary<string, object[,]> dictSheetAndDatas, Dictionary<string, List<string>> dictInfoSheetAndHeaders, bool bIsReasgData, 
            out List<LstSheetData> lstSheetDatas, out Dictionary<string, (List<TplSheetData> tplSheetDatas, (int row, int col) infoSheetFirst)> dictTplSheetAndData, out List<Log> logs)
        {
            lstSheetDatas = new List<LstSheetData>();
            dictTplSheetAndData = new Dictionary<string, (List<TplSheetData>, (int row, int col))>();
            logs = new List<Log>();
            Log log = null;

            #region リストシート
            // The list sheet result is not tested: its logs are merged, and if it found nothing,
            // every info sheet below gets a placeholder list entry.
            GetLstSheetDatas(xmlData, dictSheetAndDatas, out List<LstSheetData> lstSheetDatas_Temp, out List<Log> logs_LstSheet);
            if(logs_LstSheet.Count > 0)
            {
                logs.AddRange(logs_LstSheet);
            }
            #endregion

            #region テンプレートシート
            List<string> strAttrTypes = new List<string> ();

            // Driven by the info sheets, not by the definition file: each info sheet gets exactly
            // one template entry and one list entry, in the order of dictInfoSheetAndHeaders.
            foreach (var setInfoForEachSheet in dictInfoSheetAndHeaders)
            {
                string strAttrType = setInfoForEachSheet.Key;
                List<string> strInfoHeaders = setInfoForEachSheet.Value;

                List<TplSheetData>? tplSheetDatas = null;

                // A missing template sheet is logged and replaced by default template data built
                // from the info headers, so the caller still gets an entry for that sheet.
                if (!dictSheetAndDatas.ContainsKey(strAttrType))
                {
                    log = new Log() { CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo, FileType = Log.FILE_TYPE.ProSetDef, ErrMsg = $"属性情報ファイルシート[{strAttrType}]に対応するテンプレートシートがありません。" };
                    logs.Add(log);

                    tplSheetDatas = DataConv.GetDefaultTplSheetDatas(strInfoHeaders);
                }
                else
                {
                    object[,] objTplSheetData = dictSheetAndDatas[strAttrType];

                    // When a template sheet fails, ChangeAll is called on its logs with the
                    // attribute type as the sheet name. The tplSheetDatas from the call is used
                    // either way, because GetTplSheetDatas_Ctrl always starts from the defaults.
                    if (!DataConv.GetTplSheetDatas_Ctrl(xmlData, objTplSheetData, strInfoHeaders, bIsReasgData, out tplSheetDatas, out List<Log> logs_TplSheet))
                    {
                        LogMethod.ChangeAll(logs_TplSheet, Log.CORRECT_FORM.None, "", Log.FILE_TYPE.None, strAttrType, 0, 0, "", false);
                        logs.AddRange(logs_TplSheet);
                    }

                    // Only sheets that exist in the definition file are recorded here, for the
                    // check on unmatched template sheets below.
                    strAttrTypes.Add(strAttrType);
                }

                // Every entry carries the fixed starting cell Common.PubDefine.InfoSheetFirst, the
                // same one GetHeadersOnInfoSheet reads headers from.
                dictTplSheetAndData.Add(strAttrType, (tplSheetDatas, Common.PubDefine.InfoSheetFirst));

                #region リストシートから見つけたプロパティ定義名と関連情報の取得
                // The list entry with the same attribute type is used when one exists, the same
                // object rather than a copy; otherwise a placeholder with BranchNum 0 is added.
                if (lstSheetDatas_Temp.Count > 0)
                {
                    LstSheetData? lstSheetData = lstSheetDatas_Temp.FirstOrDefault(l => l.AttrType == strAttrType);
                    if(lstSheetData != null)
                    {
                        lstSheetDatas.Add(lstSheetData);
                    }
                    else lstSheetDatas.Add(new LstSheetData() { AttrType = strAttrType, BranchNum = 0 });
                }
                else lstSheetDatas.Add(new LstSheetData() { AttrType = strAttrType, BranchNum = 0 });
                #endregion
            }

            #region 各シートデータ（属性情報ファイル）にいずれのテンプレートシートも対応しないものの警告
            // The count comparison only skips the search when the numbers agree; the loop itself
            // leaves out the list sheet by name and any sheet already matched, and logs each
            // remaining template sheet.
            if (dictSheetAndDatas.Count != strAttrTypes.Count)
            {
                foreach (string sheet in dictSheetAndDatas.Keys)
                {
                    if(sheet != xmlData.ProSetDefItemName.LstSheetName)
                    {
                        if (!strAttrTypes.Contains(sheet))
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                FileType = Log.FILE_TYPE.ProSetDef,
                                ErrMsg = $"テンプレートシート[{sheet}]に対応する" +
                                $"属性情報ファイルシートがありません。" +
                                $"属性情報が変更された可能性があります。"
                            };
                            logs.Add(log);
                        }   
                    }
                }
            }
            #endregion
            #endregion

            // Any log makes the result false, including warnings such as an unmatched template
            // sheet; the outputs are still complete, with one entry per info sheet.
            if (logs.Count > 0) return false;
            return true;
        }

        /// <summary>
        /// プロパティセット定義ファイルのテンプレートシートのエクセル定義書フォーマットを満たしているかどうかの確認
        /// </summary>
        /// <param name="xmlData">Xmlファイルの定義情報</param>
        /// <param name="objDatas">プロパティセット定義ファイルの配列</param>
        /// <param name="tFirst">フォーマットが正しいとき、見出しの行と見出し列の次の列</param>
        /// <param name="strErrMsg">定義通りのファイルでないと判断した理由</param>
        /// <returns>定義通りのファイルであるかどうか</returns>
        public static bool CheckTplSheetFormat(XmlData xmlData, object[,] objDatas, out (int row, int col) tFirst, out string strErrMsg)
        {
            tFirst = (0, 0);
            strErrMsg = "";

            // Scans column by column, top to bottom, for three vertically stacked labels that
            // match the configured item names exactly; the row bound keeps row + 2 inside the
            // grid.
            for(int col = 1; col <=objDatas.GetLength(1); col++)
            {
                for (int row = 1; row + 2 <= objDatas.GetLength(0); row++)
                {
                    object firstItem = objDatas[row, col];
                    object secondItem = objDatas[row + 1, col];
                    object thirdItem = objDatas[row + 2, col];

                    if(firstItem != null && !Common.IsNullOrEmpty(firstItem))
                    {
                        if(secondItem != null && !Common.IsNullOrEmpty(secondItem))
                        {
                            if(thirdItem != null && !Common.IsNullOrEmpty(thirdItem))
                            {
                                if(firstItem.ToString() == xmlData.ProSetDefItemName.TplSheetItemName.FirstItemName && secondItem.ToString() == xmlData.ProSetDefItemName.TplSheetItemName.SecondItemName
                                    && thirdItem.ToString() == xmlData.ProSetDefItemName.TplSheetItemName.ThirdItemName)
                                {
                                    // Unlike the other format checks, tFirst keeps the row of the
                                    // first label, which is the header row, and moves one column
                                    // to the right, where the data columns begin. Example: labels
                                    // in column 1 on rows 3 to 5 give (3, 2).
                                    tFirst = (row, col + 1);
                                    break;
                                }
                            }   
                        }   
                    }   
                }
                if (!tFirst.Equals((0, 0))) break;
            }

            if (tFirst.Equals((0, 0)))
            {
                strErrMsg = "対象シートはプロパティセット定義ファイルのテンプレートシートの表形式ではありません。";
                return false;
            }

            // Labels in the last grid column leave no data column to the right.
            if (objDatas.GetLength(1) < tFirst.col)
            {
                strErrMsg = "見出し列以降のデータがありません。";
                return false;
            }

            // The readers use rows up to tFirst.row + 5, and this check requires the grid to reach
            // tFirst.row + 7. Example: tFirst.row 3 needs at least 10 rows.
            if (objDatas.GetLength(0) < tFirst.row + 7)
            {
                strErrMsg = "テンプレートシートに必要なデータの行がありません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 属性情報の見出し項目名から、既定のテンプレートシートの各列のデータを作成
        /// </summary>
        /// <param name="strInfoHeaders">属性情報の見出し項目名</param>
        /// <returns>各列のデータ</returns>
        public static List<TplSheetData> GetDefaultTplSheetDatas(List<string> strInfoHeaders)
        {
            // One entry per header in the given order with only InfoHeader set; an empty header
            // list gives an empty result.
            List<TplSheetData> tplSheetDatas = new List<TplSheetData>();

            foreach (string strInfoHeader in strInfoHeaders)
            {
                tplSheetDatas.Add(new TplSheetData() { InfoHeader = strInfoHeader });
            }

            return tplSheetDatas;
        }

        /// <summary>
        /// プロパティセット定義ファイルのテンプレートシートから、各列のデータを読み込み
        /// </summary>
        /// <param name="xmlData">Xmlファイルの定義情報</param>
        /// <param name="objDatas">テンプレートシートのデータ</param>
        /// <param name="strInfoHeaders">属性情報の見出し項目名</param>
        /// <param name="bIsReasgData">再付与データかどうか</param>
        /// <param name="tplSheetDatas">各列のデータ</param>
        /// <param name="logs">シートに不備が見つかったときのログ</param>
        /// <returns>処理の成否</returns>
        public static bool GetTplSheetDatas_Ctrl(XmlData xmlData, object[,] objDatas, List<string> strInfoHeaders, bool bIsReasgData, out List<TplSheetData> tplSheetDatas, out List<Log> logs)
        {
            // Starting from the defaults guarantees one entry per info header even when the
            // template is broken; the template only fills in the entries whose headers it names.
            tplSheetDatas = DataConv.GetDefaultTplSheetDatas(strInfoHeaders);
            logs = new List<Log>();
            Log log = null;

            // A format failure returns the defaults together with a single log.
            if (!DataConv.CheckTplSheetFormat(xmlData, objDatas, out (int row, int col) tFirst, out string strErrMsg))
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = strErrMsg,
                };
                logs.Add(log);

                return false;
            }

            List<string> strInfoHeaders_Template = new List<string>();

            // Walks every template column from the first data column; the header row of each
            // column names the info header it describes.
            for (int col = tFirst.col; col <= objDatas.GetLength(1); col++)
            {
                string strInfoHeader;
                // A blank header cell is logged with its column and the column is skipped.
                if (objDatas[tFirst.row, col] == null || Common.IsNullOrEmpty(objDatas[tFirst.row, col]))
                {
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                        FileType = Log.FILE_TYPE.ProSetDef,
                        ColNum = col,
                        ErrMsg = "作成時の属性情報ヘッダー欄が空欄です。",
                    };
                    logs.Add(log);

                    continue;
                }
                else
                {
                    strInfoHeader = objDatas[tFirst.row, col].ToString();
                    // A column is matched to an info header by exact text; a header unknown to the
                    // info sheet is logged and the column is ignored.
                    TplSheetData? tplSheetData = tplSheetDatas.FirstOrDefault(t => t.InfoHeader == strInfoHeader);
                    if (tplSheetData == null)
                    {
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ColNum = col,
                            ErrMsg = $"属性情報ファイルシートに" +
                                    $"作成時の属性情報ヘッダー[{strInfoHeader}]に" +
                                    $"対応する列がありません。属性情報ファイルが変更された可能性があります。",
                        };
                        logs.Add(log);
                    }
                    else
                    {
                        // Recorded so that info headers without any template column can be found
                        // after the loop.
                        strInfoHeaders_Template.Add(strInfoHeader);

                        // Blank cells among the five rows under the header are passed on as empty
                        // strings, so Setting alone decides which of them are required.
                        string strPropName = "";
                        string strPropDesc = "";
                        string strPropHeaderColor = "";
                        string strDisplayPolicy = "";
                        string strDisplayPolicyFormuler = "";

                        //プロパティ名
                        if (objDatas[tFirst.row + 1, col] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row + 1, col]))
                        {
                            strPropName = objDatas[tFirst.row + 1, col].ToString();
                        }
                        //プロパティ説明
                        if (objDatas[tFirst.row + 2, col] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row + 2, col]))
                        {
                            strPropDesc = objDatas[tFirst.row + 2, col].ToString();
                        }
                        //見出しの背景色
                        if (objDatas[tFirst.row + 3, col] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row + 3, col]))
                        {
                            strPropHeaderColor = objDatas[tFirst.row + 3, col].ToString();
                        }
                        //属性・設定名この属性のデータタイプ
                        if (objDatas[tFirst.row + 4, col] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row + 4, col]))
                        {
                            strDisplayPolicy = objDatas[tFirst.row + 4, col].ToString();
                        }
                        //定義体
                        if (objDatas[tFirst.row + 5, col] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row + 5, col]))
                        {
                            strDisplayPolicyFormuler = objDatas[tFirst.row + 5, col].ToString();
                        }

                        //登録
                        int valueMem = tplSheetData.Setting(strPropName, strPropDesc, strPropHeaderColor, strDisplayPolicy, strDisplayPolicyFormuler, col);

                        // The duplicate check runs against every entry, including defaults not yet
                        // filled, but since this entry's name is non-empty only entries with the
                        // same name and a different header match. Example: two columns with the
                        // same attribute name log the later column, because the earlier one was
                        // filled first.
                        if (!string.IsNullOrEmpty(tplSheetData.AttrName) && !CheckDuplicateAttrName(tplSheetData, tplSheetDatas, out strErrMsg))
                        {
                            log = new Log() { CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo, FileType = Log.FILE_TYPE.ProSetDef, ColNum = col, ErrMsg = strErrMsg };
                            logs.Add(log);
                        }

                        // The entry stays in the result even when Setting rejected it; only the
                        // log marks the problem.
                        if (valueMem < 1)
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                FileType = Log.FILE_TYPE.ProSetDef,
                                ColNum = col,
                                ErrMsg = "属性名称・データタイプ・キーフラグが空欄、または、データタイプ・キーフラグが正しい値ではありません。"
                            };
                            logs.Add(log);
                        }

                        // Re-assignment data accepts only manual definitions with their own type;
                        // any other definition type has its data type forced to text and is
                        // logged, which also makes this method return false.
                        if (bIsReasgData && tplSheetData.DefType != TplSheetData.DEF_TYPE.Manual)
                        {
                            tplSheetData.DataType = TplSheetData.DATA_TYPE.Text;

                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                FileType = Log.FILE_TYPE.ProSetDef,
                                ColNum = col,
                                ErrMsg = Define.ErrMsg_DataTypeIsNotSubject_Reasg(tplSheetData),
                            };
                            logs.Add(log);
                        }
                    }
                }

            }

            // Info headers that no template column named are reported; the count comparison only
            // skips the search when every header was matched.
            if (tplSheetDatas.Count != strInfoHeaders_Template.Count)
            {
                foreach (TplSheetData tplSheetData in tplSheetDatas)
                {
                    if (!strInfoHeaders_Template.Contains(tplSheetData.InfoHeader))
                    {
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ErrMsg = $"属性情報ファイルヘッダー[{tplSheetData.InfoHeader}]に" +
                            $"対応するテンプレートデータの列がありません。属性情報が変更された可能性があります。",
                        };
                        logs.Add(log);
                    }
                }
            }

            // The key flag count is checked over all entries, including defaults that no template
            // column filled.
            if(!Common.CheckKeyFlagCount(tplSheetDatas, out strErrMsg))
            {
                log = new Log() { CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo, FileType = Log.FILE_TYPE.ProSetDef, ErrMsg = strErrMsg };
                logs.Add(log);
            }

            // Any log at all makes the result false, warnings included; tplSheetDatas is still
            // returned with one entry per info header.
            if (logs.Count > 0) return false;
            return true;
        }

        /// <summary>
        /// プロパティセット定義ファイルのテンプレートシートから、各列のデータを読み込み
        /// </summary>
        /// <param name="objDatas">テンプレートシートのデータ</param>
        /// <param name="strInfoHeaders">属性情報の見出し項目名</param>
        /// <param name="tFirst">テンプレートシートの見出しの行と最初の列</param>
        /// <param name="bIsReasgData">再付与データかどうか</param>
        /// <param name="tplSheetDatas">各列のデータ</param>
        /// <param name="logs">シートに不備が見つかったときのログ</param>
        /// <param name="bChangeInfoFile">属性情報ファイルとテンプレートシートの見出しに食い違いがあったかどうか</param>
        /// <returns>処理の成否</returns>
        public static bool GetTplSheetDatas_Def(object[,] objDatas, List<string> strInfoHeaders, (int row, int col) tFirst, bool bIsReasgData,
            out List<TplSheetData> tplSheetDatas, out List<Log> logs, ref bool bChangeInfoFile)
        {
            // Unlike GetTplSheetDatas_Ctrl, the result holds only entries that passed every check,
            // and the caller supplies tFirst. bChangeInfoFile is only ever set to true here, so
            // the caller's starting value is kept when the headers agree.
            tplSheetDatas = new List<TplSheetData>();
            logs = new List<Log>();
            Log log = null;

            string strErrMsg = "";

            List<string> strInfoHeaders_Template = new List<string>();

            // For each info header in order, the first template column with exactly that header
            // text is used; later columns with the same text are ignored. nCol 0 means not found,
            // which is safe because columns start at 1.
            foreach (string strInfoHeader in strInfoHeaders)
            {
                int nCol = 0;
                for (int col = tFirst.col; col <= objDatas.GetLength(1); col++)
                {
                    if (objDatas[tFirst.row, col] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row, col]))
                    {
                        if (objDatas[tFirst.row, col].ToString() == strInfoHeader)
                        {
                            nCol = col;
                            break;
                        }
                    }
                }

                // A header missing from the template is logged and marks the info file as changed.
                if (nCol < 1)
                {
                    log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                        FileType = Log.FILE_TYPE.ProSetDef,
                        ErrMsg = $"テンプレートシートに属性情報ファイルヘッダー[{strInfoHeader}]に" +
                        $"対応する列がありません。",
                    };
                    LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                    logs.Add(log);

                    bChangeInfoFile = true;
                }
                else
                {
                    // The header is recorded as matched even if its column is rejected below, so
                    // the reverse check after the loop does not report it a second time.
                    strInfoHeaders_Template.Add(strInfoHeader);

                    object objPropName = objDatas[tFirst.row + 1, nCol];
                    object objPropDesc = objDatas[tFirst.row + 2, nCol];
                    object objPropColor = objDatas[tFirst.row + 3, nCol];

                    // Name, description and colour are all required here, unlike the Ctrl reader,
                    // which passes blanks on to Setting.
                    if (objPropName != null && !Common.IsNullOrEmpty(objPropName) && objPropDesc != null && !Common.IsNullOrEmpty(objPropDesc) && objPropColor != null && !Common.IsNullOrEmpty(objPropColor))
                    {
                        TplSheetData tplSheetData = new TplSheetData() { InfoHeader = strInfoHeader };

                        string strDisplayPolicy = "";
                        string strDisplayPolicyFormuler = "";

                        //属性・設定名この属性のデータタイプ
                        if (objDatas[tFirst.row + 4, nCol] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row + 4, nCol]))
                        {
                            strDisplayPolicy = objDatas[tFirst.row + 4, nCol].ToString();
                        }
                        //定義体
                        if (objDatas[tFirst.row + 5, nCol] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row + 5, nCol]))
                        {
                            strDisplayPolicyFormuler = objDatas[tFirst.row + 5, nCol].ToString();
                        }

                        //登録
                        int valueMem = tplSheetData.Setting(objPropName.ToString(), objPropDesc.ToString(), objPropColor.ToString(), strDisplayPolicy, strDisplayPolicyFormuler, nCol);

                        // A positive Setting result is required before the entry can be kept.
                        if (valueMem > 0)
                        {
                            // Same re-assignment rule as the Ctrl reader: the data type is forced
                            // to text and logged, and the entry is still kept.
                            if(bIsReasgData && tplSheetData.DefType != TplSheetData.DEF_TYPE.Manual)
                            {
                                tplSheetData.DataType = TplSheetData.DATA_TYPE.Text;

                                log = new Log()
                                {
                                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                    FileType = Log.FILE_TYPE.ProSetDef,
                                    ColNum = nCol,
                                    ErrMsg = Define.ErrMsg_DataTypeIsNotSubject_Reasg(tplSheetData),
                                };
                                logs.Add(log);
                            }

                            // Checked against the entries accepted so far; a duplicate is logged
                            // and left out, so the first column with a given name wins.
                            if (!CheckDuplicateAttrName(tplSheetData, tplSheetDatas, out strErrMsg))
                            {
                                log = new Log() { CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo, FileType = Log.FILE_TYPE.ProSetDef, ColNum = nCol, ErrMsg = strErrMsg };
                                LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                                logs.Add(log);
                            }
                            else
                            {
                                tplSheetDatas.Add(tplSheetData);
                            }
                        }
                        else
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                FileType = Log.FILE_TYPE.ProSetDef,
                                ColNum = nCol,
                                ErrMsg = "入力に不備があります。"
                            };
                            LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                            logs.Add(log);
                        }
                    }
                    else
                    {
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ColNum = nCol,
                            ErrMsg = "入力に不備があります。"
                        };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);
                    }
                }
            }

            // Reverse pass: any non-blank template header not matched to an info header is
            // reported and also marks the info file as changed.
            for (int col = tFirst.col; col <= objDatas.GetLength(1); col++)
            {
                if (objDatas[tFirst.row, col] != null && !Common.IsNullOrEmpty(objDatas[tFirst.row, col]))
                {
                    if (!strInfoHeaders_Template.Contains(objDatas[tFirst.row, col].ToString()))
                    {
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            ErrMsg = $"属性情報ファイルシートに" +
                            $"作成時の属性情報ヘッダー[{objDatas[tFirst.row, col].ToString()}]に" +
                            $"対応する列がありません。",
                        };
                        LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                        logs.Add(log);

                        bChangeInfoFile = true;
                    }
                }
            }


            // Failure only when nothing was accepted or the key flag count check fails; other
            // problems leave the result true with logs. The log is already in the list when
            // AddCorrectFormToErrMsg amends it, which still takes effect because Log is a
            // reference type.
            if (tplSheetDatas.Count < 1)
            {
                log = new Log()
                {
                    CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                    FileType = Log.FILE_TYPE.ProSetDef,
                    ErrMsg = "すべての列の読み込みに失敗しました。"
                };
                logs.Add(log);

                LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);

                return false;
            }
            else if (!Common.CheckKeyFlagCount(tplSheetDatas, out strErrMsg))
            {
                log = new Log() { CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo, FileType = Log.FILE_TYPE.ProSetDef, ErrMsg = strErrMsg};
                logs.Add(log);
                LogMethod.AddCorrectFormToErrMsg(log, bIsReasgData);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 属性名称の重複チェック
        /// </summary>
        /// <param name="tplSheetData">属性名称を確認したいデータ</param>
        /// <param name="tplSheetDatas">重複を確認する基準となるデータ群</param>
        /// <param name="strErrMsg">重複が見つかった場合に返すエラーメッセージ</param>
        /// <returns>重複チェックの結果</returns>
        private static bool CheckDuplicateAttrName(TplSheetData tplSheetData, List<TplSheetData> tplSheetDatas, out string strErrMsg)
        {
            strErrMsg = "";

            // Another entry is a duplicate when its header differs and its AttrName is equal; the
            // header test keeps an entry from matching itself when it is already in the list.
            // Names are compared exactly.
            TplSheetData? duplicateData = tplSheetDatas
                .Where(t => t.InfoHeader != tplSheetData.InfoHeader && t.AttrName == tplSheetData.AttrName)
                .FirstOrDefault();

            if (duplicateData != null)
            {
                strErrMsg = "属性名称が重複しています。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// キーリストファイルのキーリストシート形式の整合性をチェック
        /// </summary>
        /// <param name="objDatas">データの二次元配列</param>
        /// <param name="xmlData">Xmlファイルの定義データ</param>
        /// <param name="ctrlData">プロパティセット定義ファイルの読み込み制御情報</param>
        /// <param name="tFirst">見出し行の次の行と最初の列</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>キーリストファイルのキーリストシート形式のチェック結果</returns>
        public static bool CheckKeyLstSheetFormat(object[,] objDatas, XmlData xmlData, CtrlData_CreateDef ctrlData, 
            out (int row, int col) tFirst, out string strErrMsg)
        {
            tFirst = (0, 0);
            strErrMsg = "";

            string strKeyItemName = "";

            // The first heading text depends on how conditions were set: the configured first item
            // name for the layer layout, or the property definition name taken from the condition
            // sheet for the definition layout. Any other type returns false with an empty message
            // and tFirst (0, 0).
            switch (ctrlData.AssignCondType)
            {
                case ASSIGN_COND_TYPE.Lyr: 
                    strKeyItemName = xmlData.KeyLstItemName.FirstItemName;
                    break;
                case ASSIGN_COND_TYPE.ProSetDef: 
                    strKeyItemName = ctrlData.AssignCondDefInfo.strPropDef;
                    break;
                default: return false;
            }

            // The heading is two side-by-side cells, the first matching the text chosen above and
            // the second the configured second item name; col + 1 is kept inside the grid.
            for (int row = 1; row <= objDatas.GetLength(0); row++)
            {
                for (int col = 1; col + 1 <= objDatas.GetLength(1); col++)
                {
                    object firstItem = objDatas[row, col];
                    object secondItem = objDatas[row, col + 1];

                    if (firstItem != null && !Common.IsNullOrEmpty(firstItem))
                    {
                        if (secondItem != null && !Common.IsNullOrEmpty(secondItem))
                        {
                            if (firstItem.ToString() == strKeyItemName 
                                && secondItem.ToString() == xmlData.KeyLstItemName.SecondItemName)
                            {
                                tFirst = (row + 1, col);
                                break;
                            }
                        }
                    }    
                }   
                if (!tFirst.Equals((0, 0))) break;
            }

            // tFirst is the row under the heading, so a heading on the last grid row leaves no
            // data and is rejected.
            if (tFirst.Equals((0, 0)))
            {
                strErrMsg = "対象シートはキーリストファイルシートの表形式ではありません。";
                return false;
            }
            else if (objDatas.GetLength(0) < tFirst.row)
            {
                strErrMsg = "見出し行以降のデータがありません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 属性情報ファイルシートの見出し項目名リストの取得
        /// </summary>
        /// <param name="xmlData">Xmlファイルの定義情報</param>
        /// <param name="objData">データの二次元配列</param>
        /// <param name="strSheetName">シート名</param>
        /// <param name="tFirst">「属性情報」見出し行の次の行と最初の列番号</param>
        /// <param name="bIsReasgData">再付与データかどうか</param>
        /// <param name="strInfoHeaders">取得した見出し項目名リスト</param>
        /// <param name="logs">取得ログ</param>
        /// <returns>取得結果（1：成功、0：失敗、-1：見出し項目名の重複）</returns>
        public static int GetInfoHeaders(XmlData xmlData, object[,] objData,
            string strSheetName, (int row, int col) tFirst, bool bIsReasgData, out List<string> strInfoHeaders, out List<Log> logs)
        {
            strInfoHeaders = new List<string>();
            logs = new List<Log>();

            #region 見出し行に最低限必要なデータが存在しているか
            // tFirst is the row under the heading, so headings are read from tFirst.row - 1.
            // Example: tFirst (3, 1) reads headings on row 2 and needs the grid to have at least 2
            // rows.
            if (tFirst.row - 1 > objData.GetLength(0))
            {
                Log log = new Log()
                {
                    FileType = Log.FILE_TYPE.AttrInfo,
                    SheetName = strSheetName,
                    ErrMsg = $"見出し行がありません。",
                };
                logs.Add(log);

                return 0;
            }
            #endregion

            #region 見出し行の見出し項目の取得
            int nCol = tFirst.col;
            // Re-assignment sheets carry an extra leading column whose heading must equal the
            // configured name; it is checked and then left out of the header list. Only null is
            // tested before ToString here, so an empty cell simply fails the comparison.
            if (bIsReasgData)
            {
                if(objData[tFirst.row - 1, nCol] == null || objData[tFirst.row - 1, nCol].ToString() != xmlData.InfoItemName_Reasg.FirstItemName)
                {
                    Log log = new Log()
                    {
                        CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
                        FileType = Log.FILE_TYPE.AttrInfo,
                        SheetName = strSheetName,
                        ErrMsg = $"再付与データの属性情報ファイルシート[{strSheetName}]の" +
                        $"最初の列が{xmlData.InfoItemName_Reasg.FirstItemName}ではありません。",
                    };
                    logs.Add(log);

                    return 0;
                }

                nCol++;
            }

            // Every column up to the last grid column is read; each blank heading is logged,
            // trailing empty columns included, but does not fail the sheet.
            for (; nCol <= objData.GetLength(1); nCol++)
            {
                if (objData[tFirst.row - 1, nCol] == null || Common.IsNullOrEmpty(objData[tFirst.row - 1, nCol]))
                {
                    Log log = new Log()
                    {
                        FileType = Log.FILE_TYPE.AttrInfo,
                        SheetName = strSheetName,
                        ColNum = nCol,
                        ErrMsg = $"ヘッダーが空欄です。",
                    };
                    logs.Add(log);
                }
                else
                {
                    // A repeated heading ends the scan at once with -1; strInfoHeaders keeps the
                    // headings read before it.
                    if (strInfoHeaders.Contains(objData[tFirst.row - 1, nCol].ToString()))
                    {
                        Log log = new Log()
                        {
                            FileType = Log.FILE_TYPE.AttrInfo,
                            SheetName = strSheetName,
                            ColNum = nCol,
                            ErrMsg = $"シート[{strSheetName}]上で属性情報ファイルヘッダー" +
                            $"[{objData[tFirst.row - 1, nCol].ToString()}]が重複しています。",
                        };
                        logs.Add(log);

                        return -1;
                    }
                    strInfoHeaders.Add(objData[tFirst.row - 1, nCol].ToString());
                }
            }

            // All headings blank gives 0; otherwise the result is 1, possibly together with
            // blank-heading logs.
            if(strInfoHeaders.Count < 1)
            {
                Log log = new Log()
                {
                    FileType = Log.FILE_TYPE.AttrInfo,
                    ErrMsg = $"すべてのヘッダーが空欄です。",
                };
                logs.Add(log);

                return 0;
            }
            #endregion

            return 1;
        }

        /// <summary>
        /// 属性情報ファイルの各シートの見出し項目名リストの取得
        /// </summary>
        /// <param name="xmlData">Xmlファイルの定義情報</param>
        /// <param name="dictSheetAndDatas">属性情報ファイルのシートごとのデータ</param>
        /// <param name="bIsReasgData">再付与データかどうか</param>
        /// <param name="dictInfoSheetAndHeaders">シートごとの見出し項目名リスト</param>
        /// <param name="logs">取得ログ</param>
        /// <returns>取得結果（1：成功、0：失敗、-1：見出し項目名の重複）</returns>
        public static int GetHeadersOnInfoSheet(XmlData xmlData, Dictionary<string, object[,]> dictSheetAndDatas, bool bIsReasgData,
            out Dictionary<string, List<string>> dictInfoSheetAndHeaders, out List<Log> logs)
        {
            dictInfoSheetAndHeaders = new Dictionary<string, List<string>>();
            logs = new List<Log>();

            foreach (var setInfoForEachSheet in dictSheetAndDatas)
            {
                string strSheetName = setInfoForEachSheet.Key;
                object[,] objData = setInfoForEachSheet.Value;

                // A sheet named like the definition file's list sheet is logged and skipped.
                if (strSheetName == xmlData.ProSetDefItemName.LstSheetName)
                {
                    Log log = new Log()
                    {
                        FileType = Log.FILE_TYPE.AttrInfo,
                        SheetName = strSheetName,
                        ErrMsg = $"システム内部で使用しているシート名[{xmlData.ProSetDefItemName.LstSheetName}]と重複するので変更してください。",
                    };
                    logs.Add(log);

                    continue;
                }

                // Every sheet is read from the same fixed start cell,
                // Common.PubDefine.InfoSheetFirst.
                var result = GetInfoHeaders(xmlData, objData, strSheetName, Common.PubDefine.InfoSheetFirst, bIsReasgData, out List<string> strInfoHeaders, out List<Log> logs_Headers);
                switch (result)
                {
                    // A repeated heading in any sheet aborts the whole call with -1; later sheets
                    // are not read and the dictionary holds only the sheets read before it.
                    case -1:
                        logs.AddRange(logs_Headers);
                        return -1;

                    // 0 skips just that sheet, keeping its logs.
                    case 0:
                        logs.AddRange(logs_Headers);
                        continue;

                    default:
                        dictInfoSheetAndHeaders.Add(strSheetName, strInfoHeaders);
                        if (logs_Headers.Count > 0)
                        {
                            logs.AddRange(logs_Headers);
                        }
                        break;
                }
            }

            // 0 when no sheet produced headers; 1 otherwise, even if some sheets were skipped.
            if (dictInfoSheetAndHeaders.Count < 1)
            {
                Log log = new Log()
                {
                    FileType = Log.FILE_TYPE.AttrInfo,
                    ErrMsg = "全シートのヘッダー名取得に失敗しました。",
                };
                logs.Add(log);

                return 0;
            }

            return 1;
        }

        /// <summary>
        /// 属性情報ファイルシートからリストシートに記すプロパティ定義を取得するためのマスタデータを収集した辞書の作成
        /// </summary>
        /// <param name="lstSheetDatas">プロパティセット定義ファイルのリストシートのデータ</param>
        /// <param name="dictLstProDefAndLstData">作成した属性情報ファイルシートからリストシートに記すプロパティ定義を取得するためのマスタデータ</param>
        /// <param name="logs">同名のプロパティ定義があった場合のログ</param>
        /// <returns>重複なく作成できたかどうか</returns>
        public static bool GetDictLstProDefAndLstData(List<LstSheetData> lstSheetDatas,
            out Dictionary<string, LstSheetData> dictLstProDefAndLstData, out List<Log> logs)
        {
            dictLstProDefAndLstData = new Dictionary<string, LstSheetData>();
            logs = new List<Log>();
            Log log = null;

            // The key is the attribute type itself when BranchNum is below 1; otherwise there is
            // one key per branch, built as the type, a hyphen and the number. Example: type A with
            // BranchNum 3 gives A-1, A-2 and A-3, all pointing to the same LstSheetData.
            foreach (LstSheetData lstSheetData in lstSheetDatas)
            {
                if(lstSheetData.BranchNum < 1)
                {
                    string key = lstSheetData.AttrType;
                    // On a repeated key the first entry is kept and the repeat is logged with the
                    // row of the later list entry.
                    if (dictLstProDefAndLstData.ContainsKey(key))
                    {
                        log = new Log()
                        {
                            CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                            FileType = Log.FILE_TYPE.ProSetDef,
                            RowNum = lstSheetData.RowNum,
                            ErrMsg = $"同じキーリスト定義内で、" +
                                    $"同名のプロパティ定義[{key}]が定義されています。"
                        };
                        logs.Add(log);
                    }
                    else
                    {
                        dictLstProDefAndLstData.Add(key, lstSheetData);
                    }
                }
                else
                {
                    for (int n = 1; n <= lstSheetData.BranchNum; n++)
                    {
                        string key = lstSheetData.AttrType + "-" + n.ToString();
                        if (dictLstProDefAndLstData.ContainsKey(key))
                        {
                            log = new Log()
                            {
                                CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
                                FileType = Log.FILE_TYPE.ProSetDef,
                                RowNum = lstSheetData.RowNum,
                                ErrMsg = $"同じキーリスト定義内で、" +
                                        $"同名のプロパティ定義[{key}]が定義されています。"
                            };
                            logs.Add(log);
                        }
                        else dictLstProDefAndLstData.Add(key, lstSheetData);
                    }
                }
            }

            // False if any key repeated, but the dictionary still holds the first occurrence of
            // every key.
            if (logs.Count > 0) return false;
            return true;
        }

        /// <summary>
        /// 確認ファイルシートのフォーマットのチェック
        /// </summary>
        /// <param name="xmlData">XMLファイルの定義情報</param>
        /// <param name="objData">確認ファイルシートのデータ</param>
        /// <param name="tFirst">フォーマットが正しいとき、定義文言と判断された値が最初に見つかるセルのrow、col</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <param name="dPath">確認ファイルのパス</param>
        /// <returns>確認ファイルシートのフォーマットチェック結果</returns>
        public static bool CheckCheckFileFormat(XmlData xmlData, object[,] objData, out (int row, int col) tFirst, out string strErrMsg, string dPath)
        {
            tFirst = (0, 0);
            strErrMsg = "";

            // Only the file name without its folder or extension is searched for; for a path
            // ending in abc.xlsx the first cell of the block must contain abc.
            string strFileName = Path.GetFileNameWithoutExtension(dPath);

            // Four stacked cells are tested, so row + 3 must stay inside the array. The first two
            // cells are checked for blank values, the other two for null, before their text is read.
            for (int row = 1; row + 3 <= objData.GetLength(0); row++)
            {
                for (int col = 1; col <= objData.GetLength(1); col++)
                {
                    if (objData[row, col] != null && !Common.IsNullOrEmpty(objData[row, col]) && objData[row + 1, col] != null && !Common.IsNullOrEmpty(objData[row + 1, col]))
                    {
                        // Within a block, the first cell must contain the file name, the second
                        // must equal the re-assignment first item name exactly, and the two below
                        // must contain the given texts; any mismatch moves on to the next column
                        // instead of failing.
                        if (!objData[row, col].ToString().Contains(strFileName))
                        {
                            continue;
                        }

                        if (objData[row + 1, col].ToString() != xmlData.InfoItemName_Reasg.FirstItemName)
                        {
                            continue;
                        }

                        if (objData[row + 2, col] == null || !objData[row + 2, col].ToString().Contains("文字"))
                            continue;

                        if (objData[row + 3, col] == null || !objData[row + 3, col].ToString().Contains("0"))
                            continue;


                        // tFirst is the second cell of the block, the re-assignment heading
                        // itself, not a row below a heading as in the other format checks.
                        tFirst = (row + 1, col);
                        break;
                    }
                }
                if (!tFirst.Equals((0, 0))) break;
            }

            if (tFirst.Equals((0, 0)))
            {
                strErrMsg = "対象シートは確認ファイルの表形式ではありません。";
                return false;
            }

            if (objData.GetLength(0) < tFirst.row + 2)
            {
                strErrMsg = "確認ファイルシートに必要なデータの行がありません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 確認ファイルシートのフォーマットのチェック
        /// </summary>
        /// <param name="xmlData">XMLファイルの定義情報</param>
        /// <param name="objData">確認ファイルシートのデータ</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <param name="dPath">確認ファイルのパス</param>
        /// <returns>確認ファイルシートのフォーマットチェック結果</returns>
        public static bool CheckCheckFileFormat(XmlData xmlData, object[,] objData, out string strErrMsg, string dPath)
        {
            strErrMsg = "";

            string strFileName = Path.GetFileNameWithoutExtension(dPath);

            // Only rows 1 to 4 are examined. The first column whose rows 1 and 2 are both filled
            // decides the result: any failed test returns false, and success stops the scan. If no
            // column has both cells filled, the result is true.
            int nRow = 1;
            for (int col = 1; col <= objData.GetLength(1); col++)
            {
                if (objData[nRow, col] != null && !Common.IsNullOrEmpty(objData[nRow, col]) && objData[nRow + 1, col] != null && !Common.IsNullOrEmpty(objData[nRow + 1, col]))
                {
                    if (!objData[nRow, col].ToString().Contains(strFileName))
                    {
                        strErrMsg = "対象シートは確認ファイルの表形式ではありません。";
                        return false;
                    }

                    if (objData[nRow + 1, col].ToString() != xmlData.InfoItemName_Reasg.FirstItemName)
                    {
                        strErrMsg = "対象シートは確認ファイルの表形式ではありません。";
                        return false;
                    }

                    // The grid must reach row 4 before rows 3 and 4 are read.
                    if (objData.GetLength(0) < nRow + 3 || objData[nRow + 2, col] == null || !objData[nRow + 2, col].ToString().Contains("文字"))
                    {
                        strErrMsg = "対象シートは確認ファイルの表形式ではありません。";
                        return false;
                    }

                    if (objData[nRow + 3, col] == null || !objData[nRow + 3, col].ToString().Contains("0"))
                    {
                        strErrMsg = "対象シートは確認ファイルの表形式ではありません。";
                        return false;
                    }

                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Holds the message text both template readers use when re-assignment data forces an
        /// attribute's data type to text.
        /// </summary>
        private static class Define
        {
            /// <summary>
            /// Lists the display names of every manual data type joined with "/", then names the
            /// attribute and the text type it was changed to.
            /// </summary>
            public static string ErrMsg_DataTypeIsNotSubject_Reasg(TplSheetData tplSheetData)
            {
                return $"再付与データの属性のデータタイプは手動プロパティ定義" +
                    $"({string.Join("/", TplSheetData.DataTypes_Manual.Select(t => TplSheetData.GetStrDataType(t)))})" +
                    $"のみが対象となります。" +
                    $"対象属性[{tplSheetData.AttrName}]のデータタイプが手動プロパティ定義でないため、" +
                    $"データタイプを[{TplSheetData.GetStrDataType(TplSheetData.DATA_TYPE.Text)}]に変更して、" +
                    $"読み込みました。";
            }
        }
    }
}
