/*
 * Turns lists of Log entries into a text diagnostic report and tells the user about it. GetLstLogs
 * splits entries into per-file-type groups, and GetLogPath, through GetLogDir, builds the report
 * path. OutputLog writes the groups and returns the count of written lines in nErr, which
 * GetLogExportMsg puts into a message that ShowLogExportMsg displays with an offer to open the
 * file. ChangeAll and the AddCorrectFormToErrMsg overloads change entries in place, so the same
 * Log objects are shared and modified across these steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    /// <summary>
    /// ログファイル出力等のメソッドクラス
    /// </summary>
    class LogMethod
    {
        /// <summary>
        /// Names the finished operation; GetLogExportMsg turns it into the opening phrase of the
        /// completion message.
        /// </summary>
        public enum ACTION
        {
            ImportCtrlFile,
            ExportInfoFile,
            ImportInfoFile,
            ExportKeyLstTplFile,
            DataCheck_Def,
            DataCheck_Assign,
            CreateProSetDefs,
            MngAttrInfo,
            ExportAttrInfo,
            CreateProSetNavis,
        }
        private static class Define
        {
            private static class Action
            {
                public const string strImportCtrlFile = "コントロールファイルの読み込み処理";
                public const string strExportInfoFile = "コントロールファイルの書き出し処理";
                public const string strImportInfoFile = "属性情報ファイルの読み込み処理";
                public const string strExportKeyLstTplFile = "キーリストテンプレートファイルの書き出し処理";
                public const string strDataCheck_Def = "プロパティセット定義ファイルのデータチェック";
                public const string strDataCheck_Assign = "属性付与条件ファイルのデータチェック";
                public const string strCreateProSetDefs = "プロパティセット定義の作成・付与コマンド";
                public const string strMngAttrInfo = "属性情報の確認・削除コマンド";
                public const string strExportAttrInfo = "属性情報のExcel出力コマンド";
                public const string strCreateProSetNavis = "Ark-Navisでの修正反映コマンド";
            }
            /// <summary>
            /// Maps each ACTION to its display name. A value outside the enum gives an empty
            /// string, so the message then starts directly with "を実行しました。".
            /// </summary>
            public static string GetAction(ACTION action)
            {
                switch (action)
                {
                    case ACTION.ImportCtrlFile:
                        return "コントロールファイルの読み込み処理";

                    case ACTION.ExportInfoFile:
                        return "コントロールファイルの書き出し処理";

                    case ACTION.ImportInfoFile:
                        return "属性情報ファイルの読み込み処理";

                    case ACTION.ExportKeyLstTplFile:
                        return "キーリストテンプレートファイルの書き出し処理";

                    case ACTION.DataCheck_Def:
                        return "プロパティセット定義ファイルのデータチェック";

                    case ACTION.DataCheck_Assign:
                        return "属性付与条件ファイルのデータチェック";

                    case ACTION.CreateProSetDefs:
                        return "プロパティセット定義の作成・付与コマンド";

                    case ACTION.MngAttrInfo:
                        return "属性情報の確認・削除コマンド";

                    case ACTION.ExportAttrInfo:
                        return "属性情報のExcel出力コマンド";

                    case ACTION.CreateProSetNavis:
                        return "Ark-Navisでの修正反映コマンド";

                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// ログファイル名の定数
        /// </summary>
        public static class LogFileName
        {
            /// <summary>
            /// Report file names for GetLogPath's strLogFileName, which places them inside the log
            /// folder.
            /// </summary>
            public const string strCreateCtrlFile = "コントロールファイル作成・修正コマンドログ.txt";
            public const string strCreateProSetDefs = "プロパティセット定義作成・付与コマンドログ.txt";
            public const string strCreateProSetNavis = "Ark-Navisでの修正反映コマンドログ.txt";
            public const string strMngAttrInfo = "属性情報確認・削除コマンドログ.txt";
            public const string strExportAttrInfo = "属性情報Excel出力コマンドログ.txt";
            public const string strDataCheck_Def = "_プロパティセット定義ファイルデータチェックログ.txt";
            public const string strDataCheck_Assign = "属性付与条件ファイルデータチェックログ.txt";
        }

        /// <summary>
        /// ログファイルの出力先フォルダパスを取得するメソッド
        /// </summary>
        public static bool GetLogDir(string strDocDir, out string strLogDir, out string strErrMsg)
        {
            strErrMsg = "";

            // Combines strDocDir with the folder name ログファイル. A result of -1 is treated as failure
            // to build the path, 0 as a path over the length limit, and any other value is
            // accepted.
            int nRet = Common.TryCombine(strDocDir, "ログファイル", out strLogDir, false);
            if(-1 == nRet)
            {
                strErrMsg = "ログファイルフォルダーパスの作成に失敗しました。";
                return false;
            }
            else if(0 == nRet)
            {
                strErrMsg = "ログファイルフォルダーパス[" + strLogDir + "]の文字数が制限値を超えているため、パスを使用できません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// ログファイルの出力先パスを取得するメソッド
        /// </summary>
        public static bool GetLogPath(string strDocDir, string strLogFileName, out string strLogPath, out string strErrMsg)
        {
            strLogPath = "";
            //ログファイルの出力先フォルダを取得
            string strLogDir;
            // On a folder failure, GetLogDir's message is kept and the file-path failure text is
            // appended, so both causes appear in one string.
            if(!GetLogDir(strDocDir, out strLogDir, out strErrMsg))
            {
                strErrMsg += "ログファイルパスの作成に失敗しました。";
                return false;
            }

            //ログファイルの出力先パスを取得
            int nRet = Common.TryCombine(strLogDir, strLogFileName, out strLogPath, false);
            if(-1 == nRet)
            {
                strErrMsg = "ログファイルパスの作成に失敗しました。";
                return false;
            }
            else if(0 == nRet)
            {
                strErrMsg = "ログファイルパス[" + strLogPath + "]の文字数が制限値を超えているため、パスを使用できません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 処理ログをファイルに出力するメソッド
        /// </summary>
        /// <returns>1=正常終了，0=ログファイルフォルダの準備エラー，負=ログ出力エラー</returns>
        public static int OutputLog(string strLogPath, List<List<Log>> lstLogs, out int nErr, out string strErrMsg)
        {
            // nErr ends as the number of distinct lines written and stays 0 on any early return.
            nErr = 0;
            strErrMsg = "";
            StreamWriter output = null;

            try
            {
                //ログファイル格納フォルダの存在チェック，無い場合は作成
                string strLogDir;
                // Return value 0 covers both failure to derive the folder from strLogPath and
                // failure to create it; the log file is not touched in either case.
                if(!Common.GetDir(strLogPath, out strLogDir, out strErrMsg))
                {
                    strErrMsg += "ログファイルフォルダの存在チェックができません。";
                    return 0;
                }

                if(!Common.CreateFolder(strLogDir, out strErrMsg))
                    return 0;

                //ログファイルを開く
                bool bIsReadOnly = false;
                FileInfo fileInfo = null;
                // An existing read-only file is made writable so StreamWriter can replace it. The
                // attribute is set again once writing has finished without an exception.
                if(File.Exists(strLogPath))
                {
                    fileInfo = new FileInfo(strLogPath);
                    if(fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                        bIsReadOnly = true;
                    }
                }

                // append is false, so each call overwrites the whole report instead of adding to
                // it.
                output = new StreamWriter(strLogPath, false, Encoding.GetEncoding("utf-8"));

                //ログを出力
                List<string> lstErrMsgs = new List<string>();
                Log returnLog = null;
                // Groups are written in the order given, which GetLstLogs fixes by file type.
                // Within a group, entries are sorted by file name, ConfirmatKey, sheet, row,
                // column, info file, header, attribute type and attribute name.
                foreach(List<Log> logs in lstLogs)
                {
                    if(logs == null)
                        continue;

                    var lstLog4UseCmdLogs = logs.OrderBy(l => l.FileName).ThenBy(l => l.ConfirmatKey).ThenBy(l => l.SheetName).ThenBy(l => l.RowNum).ThenBy(l => l.ColNum).ThenBy(l => l.InfoFileName).ThenBy(l => l.InfoHeader).ThenBy(l => l.AttrType).ThenBy(l => l.AttrName);
                    foreach(Log log in lstLog4UseCmdLogs)
                    {
                        //無効な場合
                        if(log == null)
                            continue;
                        //リターン命令を含む場合は，最終行に出力する
                        else if(log.ReturnErr)
                        {
                            // Entries flagged ReturnErr are held back instead of being written in
                            // place. Only the last one met across all groups is kept, and it is
                            // written after everything else.
                            returnLog = log;
                            continue;
                        }

                        string strLogLine = CreateLogLine(log);
                        // Duplicates are detected by comparing the full printed text across all
                        // groups. Two entries that differ only in fields CreateLogLine does not
                        // print, such as FileType or ConfirmatKey, give one line. Example: the
                        // same message reported twice for the same file and row is written once
                        // and counts once in nErr.
                        if(!lstErrMsgs.Contains(strLogLine))
                        {
                            lstErrMsgs.Add(strLogLine);
                            output.WriteLine(strLogLine);
                        }
                    }
                }
                //リターン命令を含む場合は，最終行に出力する
                if(returnLog != null)
                {
                    // The held-back entry also passes the duplicate check, so it is dropped if an
                    // identical line was already written.
                    string strLogLine = CreateLogLine(returnLog);
                    if(!lstErrMsgs.Contains(strLogLine))
                    {
                        lstErrMsgs.Add(strLogLine);
                        output.WriteLine(strLogLine);
                    }
                }

                nErr = lstErrMsgs.Count;
                if(bIsReadOnly)
                    fileInfo.IsReadOnly = true;
            }
            catch
            {
                // Any exception while creating the writer, writing or restoring the attribute ends
                // here with -1; the writer is still closed in finally.
                strErrMsg = strLogPath + "の出力中にエラーが発生しました。";
                return -1;
            }
            finally
            {
                if(output != null)
                    output.Close();
            }
            return 1;
        }

        private static string CreateLogLine(Log log)
        {
            // Each entry becomes three labelled lines joined by "\n", followed by a blank line:
            // input screen, data file with its location, and the diagnostic text.
            StringBuilder strBuil = new StringBuilder("[入力画面]＝");
            strBuil.Append(log.CorrectFormName);
            strBuil.Append("\n[データ保存ファイル]＝");

            // Location parts are joined with "_" only when set; empty strings and row or column
            // numbers of 0 or less are skipped. Example: FileName "a.xlsx", SheetName "S1", RowNum
            // 3, ColNum 0 and the rest empty gives "a.xlsx_S1_3行目". Without a FileName, all other
            // location fields are ignored and "***" is printed.
            if(!string.IsNullOrEmpty(log.FileName))
            {
                strBuil.Append(log.FileName);
                if(!string.IsNullOrEmpty(log.SheetName))
                {
                    strBuil.Append("_");
                    strBuil.Append(log.SheetName);
                }
                if(log.RowNum > 0)
                {
                    strBuil.Append("_");
                    strBuil.Append(log.RowNum);
                    strBuil.Append("行目");
                }
                if(log.ColNum > 0)
                {
                    strBuil.Append("_");
                    // The column number is turned into a column name by Common.ConvertToColName
                    // before "列目" is added.
                    strBuil.Append(Common.ConvertToColName(log.ColNum));
                    strBuil.Append("列目");
                }
                if(!string.IsNullOrEmpty(log.InfoFileName))
                {
                    strBuil.Append("_");
                    strBuil.Append(log.InfoFileName);
                }
                if(!string.IsNullOrEmpty(log.InfoHeader))
                {
                    strBuil.Append("_");
                    strBuil.Append(log.InfoHeader);
                }
                if(!string.IsNullOrEmpty(log.AttrType))
                {
                    strBuil.Append("_");
                    strBuil.Append(log.AttrType);
                }
                if(!string.IsNullOrEmpty(log.AttrName))
                {
                    strBuil.Append("_");
                    strBuil.Append(log.AttrName);
                }
            }
            else
                strBuil.Append("***");

            strBuil.Append("\n[診断内容]＝");
            strBuil.Append(log.ErrMsg);
            strBuil.Append("\n\n");
            return strBuil.ToString();
        }

        /// <summary>
        /// ログ情報を変更するメソッド
        /// </summary>
        public static void ChangeAll(List<Log> logs, Log.CORRECT_FORM correctForm = Log.CORRECT_FORM.None, string strFileName = "", Log.FILE_TYPE fileType = Log.FILE_TYPE.None, string strSheetName = "", int nRowNum = 0, int nColNum = 0, string strAddErrMsg = "", bool bChangeReturnCmd = false)
        {
            // Only arguments that differ from their defaults are applied, so this method cannot
            // reset a field to None, an empty string or 0. Each entry is changed in place, and the
            // change shows in every list that holds it.
            foreach(Log log in logs)
            {
                if(correctForm != Log.CORRECT_FORM.None)
                    log.CorrectForm = correctForm;

                if(!string.IsNullOrEmpty(strFileName))
                    log.FileName = strFileName;

                if(fileType != Log.FILE_TYPE.None)
                    log.FileType = fileType;

                if(!string.IsNullOrEmpty(strSheetName))
                    log.SheetName = strSheetName;

                if(nRowNum > 0)
                    log.RowNum = nRowNum;

                if(nColNum > 0)
                    log.ColNum = nColNum;

                // The text is appended, not assigned, so repeated calls add more text each time.
                if(!string.IsNullOrEmpty(strAddErrMsg))
                    log.ErrMsg += strAddErrMsg;

                // Flips the flag instead of setting it. Calling twice with true restores the
                // original value, and an entry that is already true becomes false.
                if(bChangeReturnCmd)
                    log.ReturnErr = !log.ReturnErr;
            }
        }

        public static string GetLogExportMsg(ACTION action, int nErr)
        {
            // Example: ExportAttrInfo with nErr 5 gives the action name, "を実行しました。", a CRLF and
            // "5個の診断があります。".
            return LogMethod.Define.GetAction(action) + "を実行しました。" + "\r\n" + nErr + "個の診断があります。";
        }

        public static void ShowLogExportMsg(IWin32Window owner, string strLogExportMsg ,string strLogPath)
        {
            //ログファイル(テキスト)を開く
            if(MessageBox.Show(owner, strLogExportMsg + "\r\n" + "詳細を表示しますか？", "診断", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // UseShellExecute lets the operating system open the log file with the program
                // associated with its extension.
                Process.Start(new ProcessStartInfo(strLogPath) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// 属性情報ファイルの種類により，ログ情報リストを作成するメソッド
        /// </summary>
        public static List<List<Log>> GetLstLogs(List<Log> logs, bool bReturn, string strReturnMsgEnd, bool bIsReasgData, string strCtrlPath = "", string strAssignCondPath = "", string strKeyLstPath = "")
        {
            //属性情報再付与の場合
            if(bIsReasgData)
            {
                // For re-assignment, each entry that names a screen is redirected to
                // AttrInfoViewer and gets a note to re-export the re-assigned data there. Entries
                // with None are left unchanged.
                foreach(Log log in logs)
                {
                    if(log.CorrectForm != Log.CORRECT_FORM.None)
                    {
                        log.CorrectForm = Log.CORRECT_FORM.AttrInfoViewer;
                        log.ErrMsg += "属性確認機能で再付与データの再出力を行ってください。";
                    }
                }
            }

            if(bReturn)
            {
                // logs must not be empty here, because Last throws on an empty list. The final
                // entry gets the closing message and the ReturnErr flag, which makes OutputLog
                // write it after all other lines.
                logs.Last().ErrMsg += strReturnMsgEnd;
                logs.Last().ReturnErr = true;
            }

            //ファイル種別ごとのログを分離
            List<Log> CtrlFileErrMsgs = new List<Log>();
            List<Log> AssignCondFileErrMsgs = new List<Log>();
            List<Log> AttrInfoFileErrMsgs = new List<Log>();
            List<Log> ProSetDefFileErrMsgs = new List<Log>();
            List<Log> KeyLstFileErrMsgs = new List<Log>();
            List<Log> InfoExportFileErrMsgs = new List<Log>();
            List<Log> OtherErrMsgs = new List<Log>();

            // FileType decides the group; any value outside the six named types, including None,
            // goes to OtherErrMsgs.
            foreach(Log log in logs)
            {
                switch(log.FileType)
                {
                    case Log.FILE_TYPE.Ctrl:
                        CtrlFileErrMsgs.Add(log);
                        break;
                    case Log.FILE_TYPE.AssignCond:
                        AssignCondFileErrMsgs.Add(log);
                        break;
                    case Log.FILE_TYPE.AttrInfo:
                        AttrInfoFileErrMsgs.Add(log);
                        break;
                    case Log.FILE_TYPE.ProSetDef:
                        ProSetDefFileErrMsgs.Add(log);
                        break;
                    case Log.FILE_TYPE.KeyLst:
                        KeyLstFileErrMsgs.Add(log);
                        break;
                    case Log.FILE_TYPE.InfoExport:
                        InfoExportFileErrMsgs.Add(log);
                        break;
                    default:
                        OtherErrMsgs.Add(log);
                        break;
                }
            }

            // Groups are added in a fixed order (control, assign-condition, attribute info,
            // property-set definition, key list, info export, other), and empty groups are left
            // out. OutputLog writes them in this order.
            List<List<Log>> lstLogs = new List<List<Log>>();

            if(CtrlFileErrMsgs.Count > 0)
            {
                // FileName is overwritten with the bare file name of the given path. With the
                // default empty path, Path.GetFileName returns an empty string, which ChangeAll
                // ignores, so the entries keep their existing FileName.
                LogMethod.ChangeAll(CtrlFileErrMsgs, strFileName: Path.GetFileName(strCtrlPath));
                lstLogs.Add(CtrlFileErrMsgs);
            }
            if(AssignCondFileErrMsgs.Count > 0)
            {
                LogMethod.ChangeAll(AssignCondFileErrMsgs, strFileName: Path.GetFileName(strAssignCondPath));
                lstLogs.Add(AssignCondFileErrMsgs);
            }
            if(AttrInfoFileErrMsgs.Count > 0)
                lstLogs.Add(AttrInfoFileErrMsgs);
            if(ProSetDefFileErrMsgs.Count > 0)
                lstLogs.Add(ProSetDefFileErrMsgs);
            if(KeyLstFileErrMsgs.Count > 0)
            {
                LogMethod.ChangeAll(KeyLstFileErrMsgs, strFileName: Path.GetFileName(strKeyLstPath));
                lstLogs.Add(KeyLstFileErrMsgs);
            }
            if(InfoExportFileErrMsgs.Count > 0)
                lstLogs.Add(InfoExportFileErrMsgs);
            if(OtherErrMsgs.Count > 0)
                lstLogs.Add(OtherErrMsgs);

            return lstLogs;
        }

        /// <summary>
        /// 属性情報再付与でない(=false)場合，文字列に修正した入力画面名を追加するメソッド
        /// </summary>
        public static string AddCorrectFormToErrMsg(string strErrMsg, Log.CORRECT_FORM correctForm, bool bIsReasgData, bool bAddNewLine = false)
        {
            // Nothing is added during re-assignment or when correctForm is None. Otherwise the
            // screen name from Log.GetCorrectFormName_AddErrMsg and "で確認してください。" are appended,
            // after a CRLF if bAddNewLine is set.
            if(!bIsReasgData)
            {
                if(correctForm != Log.CORRECT_FORM.None)
                {
                    if(bAddNewLine)
                        strErrMsg += "\r\n";

                    strErrMsg += Log.GetCorrectFormName_AddErrMsg(correctForm) + "で確認してください。";
                }
            }

            return strErrMsg;
        }

        /// <summary>
        /// 属性情報再付与でない(=false)場合，エラーメッセージに修正した入力画面名を追加するメソッド
        /// </summary>
        public static void AddCorrectFormToErrMsg(Log log, bool bIsReasgData)
        {
            // Changes the entry in place using its own CorrectForm, with no leading line break.
            log.ErrMsg = AddCorrectFormToErrMsg(log.ErrMsg, log.CorrectForm, bIsReasgData);
        }
        /// <summary>
        /// 属性情報再付与でない(=false)場合，エラーメッセージリストに修正した入力画面名を追加するメソッド
        /// </summary>
        public static void AddCorrectFormToErrMsg(List<Log> logs, bool bIsReasgData)
        {
            // The flag is checked once for the whole list; an empty list changes nothing.
            if(!bIsReasgData)
            {
                foreach(Log log in logs)
                {
                    AddCorrectFormToErrMsg(log, bIsReasgData);
                }
            }
        }
    }
}
