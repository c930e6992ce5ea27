/*
 * Collects diagnostics found while reading control, property-definition, check and other files,
 * and writes them as a text log the user can open. Each Log records where a problem is (file,
 * sheet, row, column), which input form can fix it, the kind of file it came from and its message.
 * GetLstLogs groups logs into the nested list that OutputLog writes. OutputLog's count feeds the
 * GetLogExportMsg methods, and ShowLogExportMsg displays that text and can open the path built by
 * GetLogPath.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    /// <summary>
    /// ログ情報クラス
    /// </summary>
    internal class Log
    {
        /// <summary>
        /// 各入力画面の列挙型
        /// </summary>
        public enum CORRECT_FORM
        {
            /// <summary>
            /// None means no form to point the user to; OutputLog then leaves out the hint naming a
            /// form.
            /// </summary>
            CreateCtrl, // コントロールファイル作成・修正画面
            MngAttrTypeInfo, // 属性種別情報管理・詳細設定画面
            AssignCondSetting, // 属性付与条件設定画面
            ExtendedDataLst, // 拡張データ確認・エクスポート画面
            None // 該当なし
        }

        /// <summary>
        /// ファイル種類
        /// </summary>
        public enum FILE_TYPE
        {
            /// <summary>
            /// GetLstLogs groups logs by this value; Cond, Info, LnkInfo and None all go into its
            /// catch-all group.
            /// </summary>
            Ctrl, // コントロールファイル
            ProSetDef, // 図面プロパティ設定定義ファイル
            Cond, // 属性付与条件ファイル
            Info, // 属性情報ファイル
            Check, // 確認ファイル
            ClrIdx, // 件名色インデックスファイル
            Alias, // 項目別名定義ファイル
            LnkInfo, // ハイパーリンク情報ファイル
            None // 該当なし
        }

        #region プロパティ
        /// <summary>
        /// セルの行数
        /// </summary>
        public int RowNum { get; set; }

        /// <summary>
        /// セルの列数
        /// </summary>
        public int ColNum { get; set; }

        /// <summary>
        /// 入力画面
        /// </summary>
        public CORRECT_FORM CorrectForm { get; set; } = CORRECT_FORM.None;

        /// <summary>
        /// 入力画面の文字列型
        /// </summary>
        public string CorrectFormName
        {
            get
            {
                // The placeholder *** for None keeps the log line's form field from being blank.
                switch (this.CorrectForm)
                {
                    case CORRECT_FORM.CreateCtrl:
                        return "属性管理機能_コントロールファイルの作成・修正画面";
                    case CORRECT_FORM.MngAttrTypeInfo:
                        return "属性管理機能_属性種別情報の管理・詳細設定画面";
                    case CORRECT_FORM.AssignCondSetting:
                        return "属性管理機能_属性付与条件設定画面";
                    case CORRECT_FORM.ExtendedDataLst:
                        return "属性確認機能_拡張データの確認・エクスポート画面";
                    default:
                        return "***";
                }
            }
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName { get; set; } = "";

        /// <summary>
        /// ファイルの種類
        /// </summary>
        public FILE_TYPE FileType { get; set; } = FILE_TYPE.None;

        /// <summary>
        /// シート名
        /// </summary>
        public string SheetName { get; set; } = "";

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrMsg { get; set; } = "";

        /// <summary>
        /// 処理を終了するかどうか
        /// </summary>
        public bool ReturnErr { get; set; }
        #endregion
    }

    /// <summary>
    /// ログ操作メソッド
    /// </summary>
    internal class LogMethod
    {
        /// <summary>
        /// 定義クラス
        /// </summary>
        private static class Define
        {
            // ログファイルフォルダ名
            public const string strLogFileFolder = "ログファイル";
        }

        /// <summary>
        /// ログファイル名
        /// </summary>
        public static class LogFileName
        {
            public const string strImportCtrl = "コントロールファイル読み込みログ.txt";
            public const string strImportModelPro = "図面プロパティ読み込みログ.txt";
            public const string strImportCheck = "確認ファイル読み込みログ.txt";
            public const string strSetLink = "自動リンク生成ログ.txt";
            public const string strCreateTL = "TimeLinerデータ生成ログ.txt";
            public const string strExportReasgData = "再付与データ出力コマンドログ.txt";
        }

        /// <summary>
        /// ログファイルパスを取得する
        /// </summary>
        /// <param name="strDocDir">ドキュメントフォルダ</param>
        /// <param name="strLogFileName">ログファイル名（ex. 属性情報読み込みログ.txt）</param>
        /// <param name="strLogPath">ログファイルパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true:問題なし false:異常</returns>
        public static bool GetLogPath(string strDocDir, string strLogFileName, out string strLogPath, out string strErrMsg)
        {
            strErrMsg = "";

            // Joins the document folder, the fixed log folder name and the file name. The switch
            // treats -1 as failure, 0 as an over-long path (strLogPath is still quoted in the
            // message), and 1 or any other value as success.
            int nRetLogPath = Common.TryCombine(new string[] { strDocDir, Define.strLogFileFolder, strLogFileName }, out strLogPath);

            switch (nRetLogPath)
            {
                case -1:
                    strErrMsg = "ログファイルパスの作成に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "ログファイルパス[" + strLogPath + "]の文字数が制限値を超えているため、パスを使用できません。";
                    return false;
                case 1:
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// ログを出力する
        /// </summary>
        /// <param name="strLogPath">ログファイルパス</param>
        /// <param name="lstLogs">ログ情報リスト</param>
        /// <param name="bImportFromModel">モデルから読み込んだかどうか</param>
        /// <param name="nErr">エラー数</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true:問題なし false:異常</returns>
        public static bool OutputLog(string strLogPath, List<List<Log>> lstLogs, bool bImportFromModel, out int nErr, out string strErrMsg)
        {
            nErr = 0;
            strErrMsg = "";

            // Declared outside try so that finally can close the writer and pass the read-only
            // flag back, even when an exception is thrown partway through.
            StreamWriter sw = null;
            bool bReadOnly = false;
            try
            {
                string strLogDir;
                // Prepends GetDir's own message to the folder-check message.
                if (!Common.GetDir(strLogPath, out strLogDir, out strErrMsg))
                {
                    strErrMsg = strErrMsg + "ログファイルフォルダの存在チェックができません。";
                    return false;
                }

                // Creates the log folder before the writer opens the file inside it.
                if (!Common.CreateFolder(strLogDir, out strErrMsg)) return false;

                // The value returned by RemoveReadOnly is kept and handed to SetReadOnly in
                // finally.
                bReadOnly = Common.RemoveReadOnly(strLogPath);
                // Append is false, so any earlier log at this path is overwritten rather than
                // extended.
                sw = new StreamWriter(strLogPath, false, Encoding.GetEncoding("utf-8"));

                // Holds every distinct text already written. Groups are written in the order
                // given, and entries within a group are sorted by file, sheet, row and then
                // column.
                List<string> lstLogStr = new List<string>();
                foreach (List<Log> logs in lstLogs)
                {
                    if (logs != null)
                    {
                        foreach (Log log in logs.OrderBy(l => l.FileName).ThenBy(l => l.SheetName).ThenBy(l => l.RowNum).ThenBy(l => l.ColNum))
                        {
                            if (log != null)
                            {
                                // ログの文章を作る
                                StringBuilder sb = new StringBuilder("[入力画面]＝");
                                sb.Append(log.CorrectFormName);
                                sb.Append("\n[データ保存ファイル]＝");
                                if (!string.IsNullOrEmpty(log.FileName))
                                {
                                    sb.Append(log.FileName);
                                    if (!string.IsNullOrEmpty(log.SheetName))
                                    {
                                        sb.Append("_");
                                        sb.Append(log.SheetName);
                                    }
                                    // Row and column are printed only when positive, so 0 means
                                    // the location is not known; the column number goes through
                                    // Common.ConvToExcelColName.
                                    if (log.RowNum > 0)
                                    {
                                        sb.AppendFormat("_{0}行目", log.RowNum);
                                    }
                                    if (log.ColNum > 0)
                                    {
                                        sb.AppendFormat("_{0}列目", Common.ConvToExcelColName(log.ColNum));
                                    }
                                }
                                else sb.Append("***");

                                // Only when the data was read from the model and a form is known
                                // does the text add the form's name to tell the user where to
                                // check.
                                if (bImportFromModel && log.CorrectForm != Log.CORRECT_FORM.None)
                                {
                                    sb.AppendFormat("\n[診断内容]＝{0}{1}で確認してください。\n\n", log.ErrMsg, log.CorrectFormName);
                                }
                                else
                                {
                                    sb.AppendFormat("\n[診断内容]＝{0}\n\n", log.ErrMsg);
                                }

                                string str = sb.ToString();
                                // Identical text is written once, so two logs with the same
                                // location and message count as one diagnostic.
                                if (!lstLogStr.Contains(str))
                                {
                                    lstLogStr.Add(str);
                                    sw.WriteLine(str);
                                }
                            }
                        }
                    }
                }

                // nErr counts distinct texts written, not input logs; it stays 0 if an exception
                // is thrown before this point.
                nErr = lstLogStr.Count;

            }
            catch
            {
                strErrMsg = strLogPath + "の出力中にエラーが発生しました。";
                return false;
            }
            finally
            {
                // Closes the file before calling SetReadOnly. This also runs after the early
                // returns above, when sw is still null and bReadOnly is false.
                if (sw != null) sw.Close();
                Common.SetReadOnly(strLogPath, bReadOnly);
            }
            return true;
        }

        /// <summary>
        /// ログファイル出力メッセージを取得する（モデルから読込の場合）
        /// </summary>
        /// <param name="nErr">エラー数</param>
        /// <returns>メッセージ</returns>
        public static string GetLogExportMsg_ImportModel(int nErr)
        {
            // e.g. nErr 3 gives the count sentence from GetLogExportMsg followed by the note to
            // check in the attribute tool.
            return GetLogExportMsg(nErr) + "\r\n属性付与時から条件等が変更された可能性があります。\r\n属性付与ツールで確認してください。";
        }

        /// <summary>
        /// ログファイル出力メッセージを取得する（確認ファイル読込の場合）
        /// </summary>
        /// <param name="nErr">エラー数</param>
        /// <returns>メッセージ</returns>
        public static string GetLogExportMsg_ImportCheck(int nErr)
        {
            return GetLogExportMsg(nErr) + "\r\n対象ファイルを確認してください。";
        }

        /// <summary>
        /// ログファイル出力メッセージを取得する
        /// </summary>
        /// <param name="nErr">エラー数</param>
        /// <returns>メッセージ</returns>
        public static string GetLogExportMsg(int nErr)
        {
            // Plain count sentence that both variants above extend.
            return nErr.ToString() + "個の診断があります。";
        }

        /// <summary>
        /// ログファイル出力メッセージを表示する
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="strLogExportMsg">メッセージ</param>
        /// <param name="strLogPath">ログファイルパス</param>
        public static void ShowLogExportMsg(IWin32Window owner, string strLogExportMsg, string strLogPath)
        {
            // Yes opens the log through Common.StartShell; No only closes the box.
            if (MessageBox.Show(owner, strLogExportMsg + "\r\n詳細を表示しますか？", "診断", MessageBoxButtons.YesNo
                                    , MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                Common.StartShell(strLogPath);
            }
        }

        /// <summary>
        /// Log情報を一括セット
        /// </summary>
        /// <param name="logs">対象ログリスト</param>
        /// <param name="correctForm">修正画面</param>
        /// <param name="strFileName">ファイル名</param>
        /// <param name="fileType">ファイル種類</param>
        /// <param name="strSheetName">シート名</param>
        /// <param name="nRowNum">行数</param>
        /// <param name="nColNum">列数</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        public static void ChangeAll(List<Log> logs, Log.CORRECT_FORM correctForm = Log.CORRECT_FORM.None, string strFileName = "", Log.FILE_TYPE fileType = Log.FILE_TYPE.None, string strSheetName = "", int nRowNum = 0, int nColNum = 0, string strErrMsg = "")
        {
            // Only non-default arguments overwrite a field, so passing None, an empty string or 0
            // can never clear one; e.g. ChangeAll(list, CORRECT_FORM.None, "a.xlsx") changes only
            // FileName.
            foreach (Log log in logs)
            {
                if (correctForm != Log.CORRECT_FORM.None) log.CorrectForm = correctForm;
                if (!string.IsNullOrEmpty(strFileName)) log.FileName = strFileName;
                if (fileType != Log.FILE_TYPE.None) log.FileType = fileType;
                if (!string.IsNullOrEmpty(strSheetName)) log.SheetName = strSheetName;
                if (nRowNum > 0) log.RowNum = nRowNum;
                if (nColNum > 0) log.ColNum = nColNum;
                if (!string.IsNullOrEmpty(strErrMsg)) log.ErrMsg = strErrMsg;
            }
        }

        /// <summary>
        /// ファイル別にログを取得する
        /// </summary>
        /// <param name="logs">ログリスト</param>
        /// <param name="bReturnCmd">処理を終了するかどうか</param>
        /// <param name="strReturnMsgEnd">追記するメッセージ</param>
        /// <param name="strCtrlPath">コントロールファイルパス</param>
        /// <param name="strProSetDefPath">図面プロパティ設定定義ファイルパス</param>
        /// <param name="strCheckPath">確認ファイルパス</param>
        /// <returns>ファイル別ログリスト</returns>
        public static List<List<Log>> GetLstLogs(List<Log> logs, bool bReturnCmd = false, string strReturnMsgEnd = "", string strCtrlPath = "", string strProSetDefPath = "", string strCheckPath = "")
        {
            // When bReturnCmd is set, logs must not be empty, since Last() throws on an empty
            // sequence; the final log gets the extra message and ReturnErr set.
            if (bReturnCmd) { logs.Last().ErrMsg += strReturnMsgEnd; logs.Last().ReturnErr = true; }

            List<Log> lstLogsCtrl = new List<Log>();
            List<Log> lstLogsProSetDef = new List<Log>();
            List<Log> lstLogsCheck = new List<Log>();
            List<Log> lstLogsClrIdx = new List<Log>();
            List<Log> lstLogsAl = new List<Log>();
            List<Log> lstLogsError = new List<Log>();
            foreach (Log log in logs)
            {
                // Cond, Info, LnkInfo and None have no group of their own and go to lstLogsError.
                switch (log.FileType)
                {
                    case Log.FILE_TYPE.Ctrl:
                        lstLogsCtrl.Add(log);
                        break;
                    case Log.FILE_TYPE.ProSetDef:
                        lstLogsProSetDef.Add(log);
                        break;
                    case Log.FILE_TYPE.Check:
                        lstLogsCheck.Add(log);
                        break;
                    case Log.FILE_TYPE.ClrIdx:
                        lstLogsClrIdx.Add(log);
                        break;
                    case Log.FILE_TYPE.Alias:
                        lstLogsAl.Add(log);
                        break;
                    default:
                        lstLogsError.Add(log);
                        break;
                }
            }

            // Group order is fixed: control, property definition, check, color index, alias, then
            // others. Empty groups are skipped, and OutputLog writes groups in this order.
            List<List<Log>> lstLogs = new List<List<Log>>();

            // コントロールファイル読込のログ
            if (lstLogsCtrl.Count > 0)
            {
                // Sets each log's file name from the path's last component; an empty strCtrlPath
                // gives an empty name, which ChangeAll ignores, so existing names stay.
                ChangeAll(lstLogsCtrl, Log.CORRECT_FORM.None, Path.GetFileName(strCtrlPath));
                lstLogs.Add(lstLogsCtrl);
            }
            // 図面プロパティ設定定義ファイル読込のログ
            if (lstLogsProSetDef.Count > 0)
            {
                ChangeAll(lstLogsProSetDef, Log.CORRECT_FORM.None, Path.GetFileName(strProSetDefPath));
                lstLogs.Add(lstLogsProSetDef);
            }
            // 確認ファイル読込のログ
            if (lstLogsCheck.Count > 0)
            {
                ChangeAll(lstLogsCheck, Log.CORRECT_FORM.None, Path.GetFileName(strCheckPath));
                lstLogs.Add(lstLogsCheck);
            }
            // 件名色インデックスファイル読込のログ
            if (lstLogsClrIdx.Count > 0)
            {
                // Color-index and alias logs keep whatever file names they already carry.
                lstLogs.Add(lstLogsClrIdx);
            }
            // 項目別名定義ファイル読込のログ
            if (lstLogsAl.Count > 0)
            {
                lstLogs.Add(lstLogsAl);
            }
            // 指定外のエラーログ
            if (lstLogsError.Count > 0)
            {
                lstLogs.Add(lstLogsError);
            }

            return lstLogs;
        }
    }
}
