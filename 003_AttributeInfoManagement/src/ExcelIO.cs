/*
 * Reads and writes Excel workbooks through COM interop. It builds the paths of related Excel files
 * and folders, imports every non-empty sheet as a 1-based object[,] keyed by sheet name, writes
 * string[,] tables per sheet with formatting chosen by SHEET_TYPE, and deletes or renames sheets
 * in place. Every public Excel entry point starts its own hidden Excel instance with alerts off
 * and opens books through OpenWorkbook, which tries no password first and then the fixed password.
 * Finally blocks release every COM object, close the books, restore alerts and quit Excel.
 * Single-file wrappers call the multi-file functions and translate their result codes, and writing
 * functions clear a read-only attribute first and restore it afterwards.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Reflection;

using Application = Microsoft.Office.Interop.Excel.Application;
using Borders = Microsoft.Office.Interop.Excel.Borders;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace AttributeInfoManagement
{
    /// <summary>
    /// All members are static and there is no field, so no state is shared between calls; each
    /// public method creates, uses and releases its own Excel objects, while the private helpers
    /// only work on COM objects their caller passes in and releases.
    /// </summary>
    public class ExcelIO
    {
        #region 定数

        /// <summary>Excel入出力で使用する定数</summary>
        static class Define
        {
            /// <summary>Excel出力時の行見出しの背景色</summary>
            public static Color RowHeaderColor { get; } = Color.FromArgb(217, 217, 217);

            /// <summary>Excel出力時の列見出しの背景色1</summary>
            public static Color ColHeaderColor1 { get; } = Color.FromArgb(255, 255, 204);

            /// <summary>Excel出力時の列見出しの背景色2</summary>
            public static Color ColHeaderColor2 { get; } = Color.FromArgb(255, 255, 0);

            /// <summary>Excelファイルのシート名のフォントの色</summary>
            public static Color FontClr { get; } = Color.FromArgb(255, 0, 0);

            /// <summary>エイリアスリストファイル名</summary>
            public const string strAliasFileName = "エイリアスリスト.xlsx";

            /// <summary>再付与用データセットフォルダー名</summary>
            public const string strReasgDataFolderName = "再付与用データセット";

            /// <summary>
            ///  Excelアプリケーションの起動に失敗しました。
            /// </summary>
            public const string strErrMsg_ExcelAppStart = "Excelアプリケーションの起動に失敗しました。";


            /// <summary>Excelファイルのオープン・保存時に使用するパスワード（Navisworks版と同じ）</summary>
            public const string strPass = "<WORKBOOK_PASSWORD>";
        }

        /// <summary>
        /// Excelファイルのシートのタイプ
        /// </summary>
        public enum SHEET_TYPE
        {
            /// <summary>
            /// 制御
            /// </summary>
            Ctrl,

            /// <summary>
            ///レイヤのキーリスト
            /// </summary>
            KeyLst_Lyr,

            /// <summary>
            /// プロパティセット定義のキーリスト
            /// </summary>
            KeyLst_ProSetDef,

            /// <summary>
            /// レイヤの属性付与条件
            /// </summary>
            AssignCond_Lyr,

            /// <summary>
            /// プロパティセット定義の属性付与条件
            /// </summary>
            AssignCond_ProSetDef,

            /// <summary>
            /// リスト
            /// </summary>
            Lst,

            /// <summary>
            /// テンプレート
            /// </summary>
            Tpl,

            /// <summary>
            /// エイリアスリスト
            /// </summary>
            Alias,

            /// <summary>
            /// Colored like Alias, with only its first row highlighted as a header, but on export
            /// the sheet takes its dictionary key as its name, which Alias and Ctrl sheets do not.
            /// </summary>
            InfoExport
        }
        #endregion

        #region ファイルパスを取得

        /// <summary>
        /// 関連ファイルフォルダーパスを取得します。
        /// </summary>
        /// <param name="strCurDir">現在のディレクトリパス</param>
        /// <param name="strRelFileFolderPath">関連ファイルフォルダーパス</param>
        /// <param name="strErrMsg">関連ファイルフォルダーパスの取得に失敗した場合、エラーメッセージ</param>
        /// <returns>true：関連ファイルフォルダーパスの取得に成功、false：関連ファイルフォルダーパスの取得に失敗</returns>
        public static bool GetRelFileFolderPath(string strCurDir, out string strRelFileFolderPath, out string strErrMsg)
        {
            // The out message must be assigned on every path, and the success path never sets it,
            // so it starts empty.
            strErrMsg = "";
            // TryCombine returns -1 when the absolute path cannot be built and 0 when it is too
            // long; any other value falls through as success with the combined path, here the
            // folder 関連ファイル directly under strCurDir.
            switch (Common.TryCombine(strCurDir, "関連ファイル", out strRelFileFolderPath))
            {
                case -1:
                    strErrMsg = "関連ファイルフォルダーの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = $"関連ファイルフォルダーパス[{strRelFileFolderPath}]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// プロパティセット定義ファイルパスを取得
        /// </summary>
        /// <param name="strCurDir">現在のディレクトリパス</param>
        /// <param name="strInfoFileName">属性情報ファイル名</param>
        /// <param name="strProSetDefPath">プロパティセット定義ファイルパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：プロパティセット定義ファイルパスの取得に成功、false：プロパティセット定義ファイルパスの取得に失敗</returns>
        public static bool GetProSetDefPath(string strCurDir, string strInfoFileName, out string strProSetDefPath, out string strErrMsg)
        {
            // Assigned up front because the failure branch below returns before TryCombine ever
            // sets this out parameter.
            strProSetDefPath = "";
            if (!GetRelFileFolderPath(strCurDir, out string strRelFileFolderPath, out strErrMsg))
            {
                // Appended rather than replaced, so the caller sees both the folder-level cause
                // and which file path could not be built.
                strErrMsg += "プロパティセット定義ファイルパスの取得に失敗しました。";
                return false;
            }
            // Example: strInfoFileName "Info.xml" gives 関連ファイル\Info_プロパティセット定義.xlsx under
            // strCurDir; on failure the message is replaced, not appended to.
            switch (Common.TryCombine(strRelFileFolderPath, ExcelIO.GetProSetDefFileName(strInfoFileName), out strProSetDefPath))
            {
                case -1:
                    strErrMsg = $"属性情報ファイル[{strInfoFileName}]のプロパティセット定義ファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = $"属性情報ファイル[{strInfoFileName}]の" +
                                $"プロパティセット定義ファイルパス[{strProSetDefPath}]の文字数が" +
                                $"制限値を超えています。";
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// プロパティセット定義ファイル名を取得
        /// </summary>
        /// <param name="strInfoFileName">属性情報ファイル名</param>
        /// <returns>プロパティセット定義ファイル名</returns>
        public static string GetProSetDefFileName(string strInfoFileName)
        {
            // GetFileNameWithoutExtension drops both the directory and the extension, so
            // "C:\data\Info.xml" and "Info.xml" both yield "Info_プロパティセット定義.xlsx".
            return Path.GetFileNameWithoutExtension(strInfoFileName) + "_プロパティセット定義.xlsx";
        }
        
        /// <summary>
        /// 属性付与条件ファイルパスを取得
        /// </summary>
        /// <param name="strCurDir">現在のディレクトリパス</param>
        /// <param name="strDocFileName">図面ファイル名</param>
        /// <param name="strAssignCondPath">属性付与条件ファイルパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：属性付与条件ファイルパスの取得に成功、false：属性付与条件ファイルパスの取得に失敗</returns>
        public static bool GetAssignCondPath(string strCurDir, string strDocFileName, out string strAssignCondPath, out string strErrMsg)
        {
            // Assigned here because the early return below happens before TryCombine sets the out
            // value.
            strAssignCondPath = "";
            if (!GetRelFileFolderPath(strCurDir, out string strRelFileFolderPath, out strErrMsg))
            {
                strErrMsg += "属性付与条件ファイルパスの取得に失敗しました。";
                return false;
            }
            // Example: strDocFileName "Plan.dwg" gives 関連ファイル\Plan_属性付与条件.xlsx under strCurDir;
            // only the base name of the drawing file is used.
            switch (Common.TryCombine(strRelFileFolderPath, Path.GetFileNameWithoutExtension(strDocFileName) + "_属性付与条件.xlsx", out strAssignCondPath))
            {
                case -1:
                    strErrMsg = "属性付与条件ファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = $"属性付与条件ファイルパス[{strAssignCondPath}]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// キーリストテンプレートファイルパスを取得
        /// </summary>
        /// <param name="strCurDir">現在のディレクトリパス</param>
        /// <param name="strKeyLstTplPath">キーリストテンプレートファイルパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：キーリストテンプレートファイルパスの取得に成功、false：キーリストテンプレートファイルパスの取得に失敗</returns>
        public static bool GetKeyLstTplPath(string strCurDir, out string strKeyLstTplPath, out string strErrMsg)
        {
            strErrMsg = "";
            // The key-list template is looked up directly in strCurDir, not inside the 関連ファイル
            // folder used by the other Excel files.
            switch (Common.TryCombine(strCurDir, "キーリストテンプレート.xlsx", out strKeyLstTplPath))
            {
                case -1:
                    strErrMsg = "キーリストテンプレートファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = $"キーリストテンプレートファイルパス[{strKeyLstTplPath}]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// エイリアスリストファイルパスを取得
        /// </summary>
        /// <param name="strCurDir">現在のディレクトリパス</param>
        /// <param name="strAliasPath">エイリアスリストファイルパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：エイリアスリストファイルパスの取得に成功、false：エイリアスリストファイルパスの取得に失敗</returns>
        public static bool GetAliasPath(string strCurDir, out string strAliasPath, out string strErrMsg)
        {
            // Assigned before the early return for the same reason as in the other path builders.
            strAliasPath = "";
            if (!GetRelFileFolderPath(strCurDir, out string strRelFileFolderPath, out strErrMsg))
            {
                strErrMsg += "エイリアスリストファイルパスの取得に失敗しました。";
                return false;
            }
            // The alias list has a fixed file name from Define, so there is one alias list per
            // related-files folder.
            switch (Common.TryCombine(strRelFileFolderPath, Define.strAliasFileName, out strAliasPath))
            {
                case -1:
                    strErrMsg = "エイリアスリストファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = $"エイリアスリストファイルパス[{strAliasPath}]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 再付与用データセットフォルダーパスを取得
        /// </summary>
        /// <param name="strDocDir">図面ファイルのディレクトリパス</param>
        /// <param name="strReasgDataFolderPath">再付与用データセットフォルダーパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：再付与用データセットパスの取得に成功、false：再付与用データセットパスの取得に失敗</returns>
        public static bool GetReasgDataFolderPath(string strDocDir, out string strReasgDataFolderPath, out string strErrMsg)
        {
            strErrMsg = "";
            // Built from the drawing's own directory rather than the current directory; the
            // literal has the same text as Define.strReasgDataFolderName.
            switch (Common.TryCombine(strDocDir, "再付与用データセット", out strReasgDataFolderPath))
            {
                case -1:
                    strErrMsg = "再付与用データセットフォルダーの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = $"再付与用データセットフォルダーパス[{strReasgDataFolderPath}]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }
        #endregion

        #region Excelのデータをインポートする関数

        /// <summary>
        /// Excelファイルから1シートの内容をインポート
        /// </summary>
        /// <param name="formPrg">FormProgressインスタンス</param>
        /// <param name="strPath">Excelファイルパス</param>
        /// <param name="objDatas">objDataS参照渡し</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>-1：内部エラー、0：失敗、1：成功</returns>
        public static int ImportExcelSheet(FormProgress formPrg, string strPath, out object[,] objDatas, out string strErrMsg)
        {
            // Both outs are set first so every return path leaves them defined; objDatas stays
            // null on failure.
            strErrMsg = "";
            objDatas = null;
            // Result codes pass through unchanged for -1 and 0; on 1 the dictionary holds at least
            // one sheet, because the book reader reports 0 when no sheet had content.
            switch (ImportExcelAllSheets(formPrg, strPath, out Dictionary<string, object[,]> dictSheetAndDatas, out strErrMsg))
            {
                case -1: return -1;
                case 0: return 0;
            }
            // Sheets without any content are never added, so this takes the first entry the sheet
            // dictionary yields, which skips a leading empty sheet.
            objDatas = dictSheetAndDatas.First().Value;
            
            if (objDatas == null)
            {
                // A null array here is reported as an ordinary read failure (0), not an internal
                // error.
                strErrMsg = strPath + "の読み込みに失敗しました。";
                return 0;
            }
            return 1;
        }
        
        /// <summary>
        /// Excelファイルから全シートの内容をインポート
        /// </summary>
        /// <param name="formPrg">FormProgressインスタンス</param>
        /// <param name="strPath">Excelファイルパス</param>
        /// <param name="dictSheetAndDatas">シート名をキー、シートの内容を値としたディクショナリ</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>-1：内部エラー、0：失敗、1：成功</returns>
        public static int ImportExcelAllSheets(FormProgress formPrg, string strPath, out Dictionary<string, object[,]> dictSheetAndDatas, out string strErrMsg)
        {
            strErrMsg = "";
            dictSheetAndDatas = null;
            // The single path is wrapped in a one-item list so the shared multi-book reader can be
            // reused; its four codes are folded into this method's three.
            switch (ImportExcelAllBooks(formPrg, new List<string>() { strPath }, out Dictionary<string, Dictionary<string, object[,]>> dictBookAndDatas, out Dictionary<string, string> dictBookAndErrMsg))
            {
                case -2:
                    // With only one path, the error dictionary holds just that path's entry, so
                    // Last() is its message; -2 becomes -1.
                    strErrMsg = dictBookAndErrMsg.Last().Value;
                    return -1;
                case -1:
                    // On a start failure the stored message is keyed by a fixed pseudo-path, so it
                    // is rebuilt here with the real path prefixed; -1 becomes 0.
                    strErrMsg = strPath + "の読み込み時に、" + Define.strErrMsg_ExcelAppStart;
                    return 0;
                case 0:
                    strErrMsg = dictBookAndErrMsg.Last().Value;
                    return 0;
                default:
                    // A new dictionary copies the single book's sheet entries so the caller does
                    // not share the reader's instance.
                    dictSheetAndDatas = new Dictionary<string, object[,]>(dictBookAndDatas.First().Value);
                    return 1;
            }
        }
        
        /// <summary>
        /// Excelファイルから全シートの内容をインポート
        /// </summary>
        /// <param name="formPrg">FormProgressインスタンス</param>
        /// <param name="strPaths">Excelファイルパスのリスト</param>
        /// <param name="dictPathAndDatas">Excelファイルパスをキー、その内容を値としたディクショナリ</param>
        /// <param name="dictPathAndErrMsg">読み込みに失敗したExcelファイルのパスをキー、エラーメッセージを値としたディクショナリ</param>
        /// <returns>-2：内部エラー、-1：Excelアプリケーションの起動に失敗、0：読み込み失敗あり、1：全て成功</returns>
        public static int ImportExcelAllBooks(FormProgress formPrg, List<string> strPaths, out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas, out Dictionary<string, string> dictPathAndErrMsg)
        {
            // Both result dictionaries are created before any check, so callers can read them on
            // every return code.
            dictPathAndDatas = new Dictionary<string, Dictionary<string, object[,]>>();
            dictPathAndErrMsg = new Dictionary<string, string>();

            Application excelApp = null;
            Workbooks workbooks = null;

            // With one path, a missing or non-Excel file is rejected before Excel is started; with
            // several paths the same checks run per file inside ImportExcelBook so the batch can
            // continue past bad files.
            if (strPaths.Count < 2)
            {
                if (!File.Exists(strPaths[0]))
                {
                    dictPathAndErrMsg.Add(strPaths[0], strPaths[0] + "が存在しません。");
                    return 0;
                }
                if (Common.IsExcel(strPaths[0]) == false)
                {
                    dictPathAndErrMsg.Add(strPaths[0], strPaths[0] + "はExcelファイルではありません。");
                    return 0;
                }
            }

            try
            {
                // The inner try covers both starting Excel and the whole loop, so any exception
                // escaping it is reported with the start-failure message and code -1.
                try
                {
                    excelApp = new Application();
                    excelApp.Visible = false; //Excelを表示しない
                    // Alerts are turned off so Open and Close on the hidden instance do not wait
                    // on dialogs.
                    excelApp.DisplayAlerts = false;
                    workbooks = excelApp.Workbooks;
                    // The progress maximum is the number of paths; the finally below advances it
                    // once per path, including skipped duplicates and failures.
                    formPrg.InitPrgValue(strPaths.Count);
                    foreach (string strPath in strPaths)
                    {
                        formPrg.PrgAction = strPath + "を読み込んでいます。";
                        try
                        {
                            // A path listed twice is read only once; continue still runs the
                            // finally, so progress keeps in step with the list.
                            if (dictPathAndDatas.ContainsKey(strPath))
                                continue;
                            
                            // A result of -1 stops the whole batch with -2 after recording the
                            // message, while 0 records the message and moves on to the next file.
                            switch (ImportExcelBook(strPath, workbooks, out Dictionary<string, object[,]> dictSheetAndDatas, out string strErrMsg))
                            {
                                default:
                                    dictPathAndDatas.Add(strPath, dictSheetAndDatas);
                                    break;
                                case -1:
                                    dictPathAndErrMsg.Add(strPath, strErrMsg);
                                    return -2;
                                case 0:
                                    dictPathAndErrMsg.Add(strPath, strErrMsg);
                                    break;
                            }
                        }
                        finally
                        {
                            formPrg.UpdatePrgValue();
                        }
                    }
                }
                catch
                {
                    // The literal key acts as a pseudo-path so callers can read the message
                    // through Last() like any per-file error.
                    dictPathAndErrMsg.Add("strErrMsg_ExcelAppStart", "Excelアプリケーションの起動に失敗しました。");
                    return -1;
                }
            }
            finally
            {
                // Cleanup runs on every return, including the early -2 and -1 returns; the
                // collection is released before the application object.
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                    workbooks = null;
                }
                if (excelApp != null)
                {
                    excelApp.DisplayAlerts = true; //画面に「ファイルへの変更を保存しますか」のようなダイアログを表示させるかどうか設定
                    // Quit is called before the final release so the hidden Excel process is asked
                    // to end, not just dereferenced.
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                    excelApp = null;
                }
            }
            // Returns 0 if any file failed even when others succeeded; the successful books remain
            // in dictPathAndDatas.
            if (dictPathAndErrMsg.Count > 0) return 0;
            return 1;
        }

        /// <summary>
        /// Excelファイルから全シートの内容をインポート
        /// </summary>
        /// <param name="formPrg">FormProgressインスタンス</param>
        /// <param name="dictGrpAndPaths">グループ名をキー、対象Excelファイルのパスのリストを値としたディクショナリ</param>
        /// <param name="dictPathAndDatas">Excelファイルパスをキー、その内容を値としたディクショナリ</param>
        /// <param name="dictPathAndErrMsg">読み込みに失敗したExcelファイルのパスをキー、エラーメッセージを値としたディクショナリ</param>
        /// <returns>-2：内部エラー、-1：Excelアプリケーションの起動に失敗、0：読み込み失敗あり、1：全て成功</returns>
        public static int ImportExcelAllBooks(FormProgress_CreateDefs formPrg, Dictionary<string, List<string>> dictGrpAndPaths, out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas, out Dictionary<string, string> dictPathAndErrMsg)
        {
            // Same flow as the list-based reader, but paths are grouped and progress is reported
            // per group.
            dictPathAndDatas = new Dictionary<string, Dictionary<string, object[,]>>();
            dictPathAndErrMsg = new Dictionary<string, string>();

            Application excelApp = null;
            Workbooks workbooks = null;

            // The early existence and format checks run only for the case of exactly one group
            // holding exactly one path.
            if (dictGrpAndPaths.Count < 2 && dictGrpAndPaths.First().Value.Count < 2)
            {
                string strPath = dictGrpAndPaths.First().Value[0];
                if (!File.Exists(strPath))
                {
                    dictPathAndErrMsg.Add(strPath, strPath + "が存在しません。");
                    return 0;
                }
                if (Common.IsExcel(strPath) == false)
                {
                    dictPathAndErrMsg.Add(strPath, strPath + "はExcelファイルではありません。");
                    return 0;
                }
            }

            try
            {
                try
                {
                    excelApp = new Application();
                    excelApp.Visible = false; //Excelを表示しない
                    excelApp.DisplayAlerts = false;
                    workbooks = excelApp.Workbooks;
                    foreach (KeyValuePair<string, List<string>> grpAndPathsKVP in dictGrpAndPaths)
                    {
                        // Each group resets the progress display to its own name and path count
                        // before its files are read.
                        formPrg.NowGrp(grpAndPathsKVP.Key);
                        formPrg.InitPrgValue(grpAndPathsKVP.Value.Count);
                        foreach (string strPath in grpAndPathsKVP.Value)
                        {
                            try
                            {
                                // The duplicate check spans all groups, so a path listed under two
                                // groups is read once; its second occurrence only advances
                                // progress.
                                if (dictPathAndDatas.ContainsKey(strPath))
                                    continue;
                                // Same result handling as the list-based reader: -1 aborts with
                                // -2, 0 records the error and continues.
                                switch (ImportExcelBook(strPath, workbooks, out Dictionary<string, object[,]> dictSheetAndDatas, out string strErrMsg))
                                {
                                    default:
                                        dictPathAndDatas.Add(strPath, dictSheetAndDatas);
                                        break;
                                    case -1:
                                        dictPathAndErrMsg.Add(strPath, strErrMsg);
                                        return -2;
                                    case 0:
                                        dictPathAndErrMsg.Add(strPath, strErrMsg);
                                        break;
                                }
                            }
                            finally
                            {
                                formPrg.UpdatePrgValue();
                            }
                        }
                    }
                }
                catch
                {
                    dictPathAndErrMsg.Add("strErrMsg_ExcelAppStart", "Excelアプリケーションの起動に失敗しました。");
                    return -1;
                }
            }
            finally
            {
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                    workbooks = null;
                }
                if (excelApp != null)
                {
                    excelApp.DisplayAlerts = true; //画面に「ファイルへの変更を保存しますか」のようなダイアログを表示させるかどうか設定
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                    excelApp = null;
                }
            }
            // 0 when at least one file failed, 1 only when every distinct path was read.
            if (dictPathAndErrMsg.Count > 0) return 0;
            return 1;
        }

        /// <summary>
        /// Excelファイルから全シートの内容をインポート
        /// </summary>
        /// <param name="strPath">Excelファイルパス</param>
        /// <param name="workbooks">Excelのブックコレクション</param>
        /// <param name="dictSheetAndDatas">シート名をキー、その内容を値としたディクショナリ</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>-1：内部エラー、0：読み込み失敗あり、1：全て成功</returns>
        private static int ImportExcelBook(string strPath, Workbooks workbooks, out Dictionary<string, object[,]> dictSheetAndDatas, out string strErrMsg)
        {
            // Creates the result dictionary up front so callers get an empty one rather than null
            // on failure.
            dictSheetAndDatas = new Dictionary<string, object[,]>();
            strErrMsg = "";

            Workbook workbook = null;
            Sheets sheets = null;

            try
            {
                try
                {
                    // These checks repeat the callers' pre-checks so that, in multi-file runs,
                    // each bad file gets its own message instead of reaching Excel.
                    if (!File.Exists(strPath))
                    {
                        strErrMsg = strPath + "が存在しません。";
                        return 0;
                    }
                    if (Common.IsExcel(strPath) == false)
                    {
                        strErrMsg = strPath + "はExcelファイルではありません。";
                        return 0;
                    }
                    // Opened writable through the six-argument overload with the protected flag
                    // false, so the returned save-with-password flag is not used here.
                    if (!OpenWorkbook(workbooks, strPath, false, out workbook, out bool bSaveAsWithPass, out strErrMsg)) return 0;
                    sheets = workbook.Worksheets;
                    // Excel collections are 1-based, so the loop runs from 1 through Count.
                    for (int i = 1; i <= sheets.Count; i++)
                    {
                        Worksheet sheet = null;
                        Microsoft.Office.Interop.Excel.Range usedRange = null;
                        Microsoft.Office.Interop.Excel.Range cells = null;
                        Microsoft.Office.Interop.Excel.Range lastCell = null;
                        Microsoft.Office.Interop.Excel.Range usedLastCell = null;
                        try
                        {
                            sheet = sheets[i];
                            usedRange = sheet.UsedRange;
                            // The search returns the last used row and last used column of the
                            // used range; a sheet with no content makes it return false and is
                            // skipped without any error.
                            if (!SearchTextCell("*", usedRange, XlSearchDirection.xlPrevious, out (int row, int col) lastRowAndCol)) continue;
                            cells = sheet.Cells;
                            lastCell = cells[lastRowAndCol.row, lastRowAndCol.col];
                            // The range always starts at A1, so array element [r, c] is sheet row
                            // r, column c; for last row 10 and last column 3 the range is A1:C10
                            // and the array is indexed [1..10, 1..3].
                            usedLastCell = sheet.Range["A1", lastCell];
                            object[,] objBuffer = null;
                            // A single-cell range's Value is a scalar, not an array, so it is
                            // wrapped into a 1-based 1x1 array and callers always receive
                            // object[,] indexed from 1.
                            if (usedLastCell.Cells.Count < 2)
                            {
                                objBuffer = Make2DArray(1, 1, 1, 1);
                                objBuffer[1, 1] = usedLastCell.Value;
                            }
                            else
                            {
                                objBuffer = (object[,])usedLastCell.Value;
                            }
                            // Sheet names are unique within a workbook, so this Add does not hit a
                            // duplicate key.
                            dictSheetAndDatas.Add(sheet.Name, objBuffer);
                        }
                        finally
                        {
                            // The per-sheet objects are released in reverse order of acquisition,
                            // also when the sheet was skipped by continue.
                            if (usedLastCell != null)
                            {
                                Marshal.ReleaseComObject(usedLastCell);
                                usedLastCell = null;
                            }
                            if (lastCell != null)
                            {
                                Marshal.ReleaseComObject(lastCell);
                                lastCell = null;
                            }
                            if (cells != null)
                            {
                                Marshal.ReleaseComObject(cells);
                                cells = null;
                            }
                            if (usedRange != null)
                            {
                                Marshal.ReleaseComObject(usedRange);
                                usedRange = null;
                            }
                            if (sheet != null)
                            {
                                Marshal.ReleaseComObject(sheet);
                                sheet = null;
                            }
                        }
                    }
                    // If every sheet was empty, the book counts as a read failure (0) with its own
                    // message.
                    if (dictSheetAndDatas == null || dictSheetAndDatas.Count == 0)
                    {
                        strErrMsg = strPath + "の全シートの読み込みに失敗しました。";
                        return 0;
                    }
                }
                catch
                {
                    // Any exception while opening or reading becomes -1, which the callers treat
                    // as an internal error that ends the batch.
                    strErrMsg = strPath + "の読み込み中にエラーが発生しました。";
                    return -1;
                }
            }
            finally
            {
                if (sheets != null)
                {
                    Marshal.ReleaseComObject(sheets);
                    sheets = null;
                }
                if (workbook != null)
                {
                    // The book is closed in the finally on every path after a successful open,
                    // then released.
                    workbook.Close();
                    Marshal.ReleaseComObject(workbook);
                    workbook = null;
                }
            }
            return 1;
        }

        /// <summary>
        /// object型の2次元配列を作成
        /// </summary>
        /// <param name="n1DLower">1次元目のインデックスの下限値</param>
        /// <param name="n2DLower">2次元目のインデックスの下限値</param>
        /// <param name="n1DLength">1次元目の要素数</param>
        /// <param name="n2DLength">2次元目の要素数</param>
        public static object[,] Make2DArray(int n1DLower, int n2DLower, int n1DLength, int n2DLength)
        {
            // Array.CreateInstance accepts lower bounds, so Make2DArray(1, 1, 1, 1) returns a
            // one-element array whose only index is [1, 1], matching the 1-based arrays Excel
            // returns for ranges.
            var lowers = new int[] { n1DLower, n2DLower };
            var lengths = new int[] { n1DLength, n2DLength };
            return (object[,])Array.CreateInstance(typeof(object), lengths, lowers);
        }

        /// <summary>
        /// 指定範囲で末尾のテキストが入力されているセルを検索
        /// </summary>
        /// <param name="strText">検索するテキスト</param>
        /// <param name="range">検索範囲</param>
        /// <param name="xlSearchDir">検索開始位置</param>
        /// <param name="tCell">テキスト入力を検索した結果、入力されたセル</param>
        /// <returns>true：テキスト入力を検索することに成功、false：テキスト入力を検索することに失敗</returns>
        private static bool SearchTextCell(string strText, Microsoft.Office.Interop.Excel.Range range, XlSearchDirection xlSearchDir, out (int row, int col) tCell)
        {
            // (0, 0) is left in the out value whenever no cell is found.
            tCell = (0, 0);
            Microsoft.Office.Interop.Excel.Range rRow = null;
            Microsoft.Office.Interop.Excel.Range rCol = null;
            try
            {
                // The "*" wildcard with xlWhole matches any cell with content, and looking in
                // formulas counts cells holding a formula even if it shows nothing; searching
                // backwards by rows lands in the last used row.
                rRow = range.Find(strText, Type.Missing, XlFindLookIn.xlFormulas, XlLookAt.xlWhole, XlSearchOrder.xlByRows, xlSearchDir, Type.Missing, Type.Missing, Type.Missing);
                // The same backward search by columns lands in the last used column.
                rCol = range.Find(strText, Type.Missing, XlFindLookIn.xlFormulas, XlLookAt.xlWhole, XlSearchOrder.xlByColumns, xlSearchDir, Type.Missing, Type.Missing, Type.Missing);
                // If either search finds nothing the range has no content and false is returned;
                // the finally still releases whichever result exists.
                if (rRow == null || rCol == null) return false;
                // Row and column come from two different found cells: with content only at A10 and
                // E2 the result is (10, 5), so A1:E10 covers both.
                tCell = (rRow.Row, rCol.Column);
            }
            finally
            {
                if (rCol != null)
                {
                    Marshal.ReleaseComObject(rCol);
                    rCol = null;
                }
                if (rRow != null)
                {
                    Marshal.ReleaseComObject(rRow);
                    rRow = null;
                }
            }
            return true;
        }
        #endregion

        #region Excelファイルの書き込みのための関数

        /// <summary>
        /// ファイルの存在を確認。存在する場合は読み取り専用の属性を解除。
        /// </summary>
        /// <param name="strPath">ファイルパス</param>
        /// <param name="bExists">ファイルの存在有無</param>
        /// <param name="bWasReadOnly">読み取り専用かどうか</param>
        private static void CheckExportFile(string strPath, out bool bExists, out bool bWasReadOnly)
        {
            // Both outs default to false, which is also the result for a missing file.
            bExists = false;
            bWasReadOnly = false;
            if (File.Exists(strPath))
            {
                bExists = true;
                FileInfo fileInfo = new FileInfo(strPath);
                // The read-only attribute is cleared so Excel can write the file; the previous
                // state is reported so SetReadOnlyFile can put it back.
                if (fileInfo.IsReadOnly)
                {
                    fileInfo.IsReadOnly = false;
                    bWasReadOnly = true;
                }
            }
        }

        /// <summary>
        /// 読み取り専用の属性を設定
        /// </summary>
        /// <param name="strPath">ファイルパス</param>
        /// <param name="bWasReadOnly">読み取り専用かどうか</param>
        private static void SetReadOnlyFile(string strPath, bool bWasReadOnly)
        {
            if (bWasReadOnly)
            {
                // Setting IsReadOnly in the initializer writes the attribute to the file at once;
                // the FileInfo object itself is not used further.
                FileInfo fileInfo = new FileInfo(strPath) { IsReadOnly = true };
            }
        }

        /// <summary>
        /// 指定されたパスのファイルを開けるかどうかチェック
        /// </summary>
        /// <param name="strPath">ファイルパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：開ける、false：開けない</returns>
        public static bool CheckFileOpen(string strPath, out string strErrMsg)
        {
            strErrMsg = "";
            // A missing file counts as openable and is not touched, since OpenWrite would create
            // it.
            if (File.Exists(strPath))
            {
                FileStream fileStream = null;
                try
                {
                    // OpenWrite needs write access; it throws when another process holds the file
                    // without sharing write access, or when the file is read-only or not
                    // permitted, and all of these produce the close-the-file message.
                    fileStream = File.OpenWrite(strPath);
                }
                catch
                {
                    strErrMsg = strPath + "を閉じてください。";
                    return false;
                }
                finally
                {
                    // The stream is closed at once; nothing is written, and the existing contents
                    // are left as they were.
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream = null;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Excelファイルを保存
        /// </summary>
        /// <param name="formPrg">FormProgressインスタンス</param>
        /// <param name="strPath">保存先のファイルパス</param>
        /// <param name="dictSheetAndDatas">シート名をキー、シートの内容を値としたディクショナリ</param>
        /// <param name="bIsProtectedFile">パスワードでロックされたファイルかどうか</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>-1：内部エラー、0：失敗、1：成功</returns>
        public static int ExportExcelFile(FormProgress formPrg, string strPath, Dictionary<string, (string[,], SHEET_TYPE)> dictSheetAndDatas, bool bIsProtectedFile, out string strErrMsg)
        {
            strErrMsg = "";
            // The single file is wrapped as a one-entry map so the multi-file writer can be
            // reused.
            Dictionary<string, Dictionary<string, (string[,], SHEET_TYPE)>> dictPathAndDatas = new Dictionary<string, Dictionary<string, (string[,], SHEET_TYPE)>>() { { strPath, dictSheetAndDatas } };
            switch (ExportExcelFiles(formPrg, dictPathAndDatas, bIsProtectedFile, out Dictionary<string, string> dictPathAndErrMsg))
            {
                case -2:
                    // -2 becomes -1 and carries the writer's message for this path.
                    strErrMsg = dictPathAndErrMsg.Last().Value;
                    return -1;
                case -1:
                    // The start-failure message is stored under a pseudo-path key, so the real
                    // path is prefixed here; -1 becomes 0.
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
        /// 複数のExcelファイルを保存
        /// </summary>
        /// <param name="formPrg">FormProgressインスタンス</param>
        /// <param name="dictPathAndDatas">Excelファイルパスをキー、その内容を値としたディクショナリ</param>
        /// <param name="bIsProtectedFile">パスワードでロックされたファイルかどうか</param>
        /// <param name="dictPathAndErrMsg">書き出しに失敗したExcelファイルのパスをキー、エラーメッセージを値としたディクショナリ</param>
        /// <returns>-2：内部エラー、-1：Excelアプリケーションの起動に失敗、0：失敗、1：成功</returns>
        public static int ExportExcelFiles(FormProgress formPrg, Dictionary<string, Dictionary<string, (string[,], SHEET_TYPE)>> dictPathAndDatas, bool bIsProtectedFile, out Dictionary<string, string> dictPathAndErrMsg)
        {
            dictPathAndErrMsg = new Dictionary<string, string>();
            Application excelApp = null;
            Workbooks workbooks = null;
            // The first progress step covers starting Excel and is advanced once the instance
            // exists.
            formPrg.InitPrgValue();
            formPrg.PrgAction = "Excelアプリケーションを起動しています。";
            try
            {
                // Only Excel startup is inside this try, so only a start failure produces -1;
                // later errors are handled per file.
                try
                {
                    excelApp = new Application();
                    excelApp.Visible = false; //Excelを表示しない
                    excelApp.DisplayAlerts = false;
                }
                catch
                {
                    dictPathAndErrMsg.Add("strErrMsg_ExcelAppStart", "Excelアプリケーションの起動に失敗しました。");
                    return -1;
                }

                workbooks = excelApp.Workbooks;
                formPrg.UpdatePrgValue();
                foreach (KeyValuePair<string, Dictionary<string, (string[,], SHEET_TYPE)>> pathAndDataKVP in dictPathAndDatas)
                {
                    string strPath = pathAndDataKVP.Key;
                    // A path that fails the character check ends the whole batch with -2; files
                    // earlier in the map are already saved and later ones are not written.
                    if (!Common.CheckPathChar(strPath, out string strErrMsg_CheckPath, false, true))
                    {
                        dictPathAndErrMsg.Add(strPath, strErrMsg_CheckPath);
                        return -2;
                    }

                    Dictionary<string, (string[,], SHEET_TYPE)> dictSheetAndDatas = pathAndDataKVP.Value;

                    bool bWasReadOnly = false;
                    Workbook workbook = null;
                    Sheets sheets = null;
                    Worksheet sheet = null;
                    Microsoft.Office.Interop.Excel.Range allCells = null;
                    try
                    {
                        // The progress bar is reset for each file: first one step for opening,
                        // then one step per sheet.
                        formPrg.InitPrgValue(); //単一ファイルのプログレスバー値の初期化
                        formPrg.PrgAction = strPath + "をオープンしています。";

                        // ファイルの存在を確認。存在する場合は読み取り専用の属性を解除。
                        CheckExportFile(strPath, out bool bExists, out bWasReadOnly);

                        bool bSaveAsWithPass = false;
                        if (bExists)
                        {
                            // The protected flag tells OpenWorkbook whether a book that opens
                            // without a password must be given the password when it is saved.
                            if (!OpenWorkbook(workbooks, strPath, bIsProtectedFile, out workbook, out bSaveAsWithPass, out string strErrMsg_openWorkbook))
                            {
                                dictPathAndErrMsg.Add(strPath, strErrMsg_openWorkbook);
                                return 0;
                            }

                            //存在する場合、追加で2シート目以降を削除
                            sheets = workbook.Worksheets;
                            // Sheets are deleted from the last index down to 2 so that deleting
                            // one does not shift the indexes still to visit, and one sheet remains
                            // because a workbook cannot be left with none.
                            for (int i = sheets.Count; i > 1; i--)
                            {
                                sheet = sheets[i];
                                sheet.Delete();
                                Marshal.ReleaseComObject(sheet);
                                sheet = null;
                            }

                            //1シート目をクリアしてシート名を変更
                            sheet = sheets[1];
                            allCells = sheet.Cells;
                            allCells.Clear();
                            // After clearing, the remaining sheet is renamed so its old name
                            // cannot clash with a name assigned to another sheet in the loop
                            // below.
                            sheet.Name = "Sheet1";

                            Marshal.ReleaseComObject(allCells);
                            allCells = null;
                            Marshal.ReleaseComObject(sheet);
                            sheet = null;
                        }
                        else
                        {
                            //新規作成
                            workbook = workbooks.Add();
                            sheets = workbook.Worksheets;
                        }

                        //全てのシートを追加
                        if (dictSheetAndDatas.Count > 1)
                        {
                            // Count - 1 sheets are added to the one existing sheet; for 3 entries,
                            // 2 sheets are added, giving 3.
                            for (int i = 0; i < dictSheetAndDatas.Count - 1; i++)
                            {
                                // Only the count matters, so each new sheet object is released
                                // right away.
                                object objBuffer = sheets.Add();
                                Marshal.ReleaseComObject(objBuffer);
                                objBuffer = null;
                            }
                        }

                        formPrg.UpdatePrgValue();
                        // Progress is reset to one step per sheet to be written.
                        formPrg.InitPrgValue(dictSheetAndDatas.Count); //単一ファイルのプログレスバー値の初期化
                        formPrg.PrgAction = strPath + "を出力しています。";
                        // j pairs each dictionary entry, in enumeration order, with the sheet at
                        // the same index, so entry j is written to sheets[j].
                        int j = 1;
                        foreach (KeyValuePair<string, (string[,], SHEET_TYPE)> sheetAndDataKVP in dictSheetAndDatas)
                        {
                            try
                            {
                                sheet = sheets[j];
                                (string[,] strDatas, SHEET_TYPE sheetType) = sheetAndDataKVP.Value;
                                switch (sheetType)
                                {
                                    // Ctrl and Alias sheets keep the name they already have; their
                                    // dictionary key is not applied as the sheet name.
                                    case SHEET_TYPE.Alias:
                                    case SHEET_TYPE.Ctrl:
                                        //エイリアスリストは制御シートと同じ扱い
                                        break;
                                    default:
                                        sheet.Name = sheetAndDataKVP.Key;
                                        break;
                                }
                                // Arrays with no rows or no columns are skipped because ExportData
                                // derives its end cell from the lengths, and a zero index is not a
                                // valid cell.
                                if (strDatas.GetLength(0) > 0 && strDatas.GetLength(1) > 0)
                                    ExportData(sheet, sheetAndDataKVP.Value);
                            }
                            finally
                            {
                                if (sheet != null)
                                {
                                    Marshal.ReleaseComObject(sheet);
                                    sheet = null;
                                }
                                j++;
                                formPrg.UpdatePrgValue();
                            }
                        }

                        //名前を付けて保存
                        if (bExists)
                        {
                            // This flag is true only when the book opened without a password and
                            // the caller asked for protection, so the book is re-saved with the
                            // password; a book that needed the password to open goes through plain
                            // Save.
                            if (bSaveAsWithPass)
                            {
                                workbook.SaveAs(strPath, Type.Missing, Define.strPass, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            }
                            else
                            {
                                workbook.Save();
                            }
                        }
                        else
                        {
                            // For a new book, protection comes only from the SaveAs password
                            // argument.
                            if (bIsProtectedFile)
                            {
                                //パスワード付きで名前を付けて保存
                                workbook.SaveAs(strPath, Type.Missing, Define.strPass, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            }
                            else
                            {
                                //名前を付けて保存
                                workbook.SaveAs(strPath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            }
                        }
                    }
                    catch
                    {
                        // Any exception while writing a file ends the batch with -2; the finally
                        // still closes the book and restores the read-only attribute.
                        dictPathAndErrMsg.Add(strPath, strPath + "の書き出し中にエラーが発生しました。");
                        return -2;
                    }
                    finally
                    {
                        // Per-file cleanup releases whatever is still held, closes the book and
                        // then puts back the read-only attribute that CheckExportFile cleared.
                        if (allCells != null)
                        {
                            Marshal.ReleaseComObject(allCells);
                            allCells = null;
                        }
                        if (sheet != null)
                        {
                            Marshal.ReleaseComObject(sheet);
                            sheet = null;
                        }
                        if (sheets != null)
                        {
                            Marshal.ReleaseComObject(sheets);
                            sheets = null;
                        }
                        if (workbook != null)
                        {
                            workbook.Close();
                            Marshal.ReleaseComObject(workbook);
                            workbook = null;
                        }

                        //読み取り専用の属性を設定
                        SetReadOnlyFile(strPath, bWasReadOnly);
                    }
                }
            }
            finally
            {
                // Excel is shut down even after an early return from inside the loop.
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                    workbooks = null;
                }
                if (excelApp != null)
                {
                    excelApp.DisplayAlerts = true; //画面に「ファイルへの変更を保存しますか」のようなダイアログを表示させるかどうか設定
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                    excelApp = null;
                }
            }
            // Reaching here means every file in the map was saved.
            return 1;
        }


        /// <summary>
        /// シートにデータを書き出す
        /// </summary>
        /// <param name="worksheet">シート</param>
        /// <param name="tData">書き出す内容と書式</param>
        private static void ExportData(Worksheet worksheet, (string[,], SHEET_TYPE) tData)
        {
            // All COM objects are declared up front so one finally can release any of them,
            // whichever branch ran.
            Microsoft.Office.Interop.Excel.Range cells = null;
            Microsoft.Office.Interop.Excel.Range endCell = null;
            Microsoft.Office.Interop.Excel.Range exportRange = null;
            Microsoft.Office.Interop.Excel.Range infoRange = null;
            Microsoft.Office.Interop.Excel.Range infoColumn = null;
            Microsoft.Office.Interop.Excel.Range rows = null;
            Microsoft.Office.Interop.Excel.Range columns = null;
            Microsoft.Office.Interop.Excel.Range headerCells = null;
            Microsoft.Office.Interop.Excel.Range border = null;
            Microsoft.Office.Interop.Excel.Range interHdCells = null;
            Microsoft.Office.Interop.Excel.Font font = null;
            Microsoft.Office.Interop.Excel.Interior interior = null;

            try
            {
                cells = worksheet.Cells;
                // The end cell comes from the array lengths; a 5x3 array gives C5, so the write
                // covers A1:C5 and element [0, 0] lands in A1.
                endCell = cells[tData.Item1.GetLength(0), tData.Item1.GetLength(1)];
                exportRange = ((_Worksheet)worksheet).Range["A1", endCell];
                // The whole table is written in one assignment rather than cell by cell.
                exportRange.Value = tData.Item1;
                rows = exportRange.Rows;
                columns = exportRange.Columns;
                // For the property-set-definition types, columns are auto-fitted only from row 4
                // down, so the texts in rows 1 to 3 do not set the widths; other types auto-fit
                // the whole written range.
                switch (tData.Item2)
                {
                    case SHEET_TYPE.KeyLst_ProSetDef:
                    case SHEET_TYPE.AssignCond_ProSetDef:
                        infoRange = ((_Worksheet)worksheet).Range["A4", endCell];
                        infoColumn = infoRange.Columns;
                        infoColumn.AutoFit();
                        break;
                    default:
                        columns.AutoFit();
                        break;
                }

                switch (tData.Item2)
                {
                    // The control sheet gets two separate frames: A1:A4 as one block and the table
                    // from A5 to the end cell as another.
                    case SHEET_TYPE.Ctrl:
                        border = ((_Worksheet)worksheet).Range["A1:A4"];
                        DrawBorders(border);
                        // The first border range is released before the variable is reused, so the
                        // finally only has the second one left to release.
                        Marshal.ReleaseComObject(border);
                        border = null;
                        border = ((_Worksheet)worksheet).Range["A5", endCell];
                        DrawBorders(border);
                        break;
                    case SHEET_TYPE.KeyLst_ProSetDef:
                    case SHEET_TYPE.AssignCond_ProSetDef:
                        // For the property-set-definition types, rows 1 to 3 get no borders; the
                        // grid starts at row 4.
                        border = ((_Worksheet)worksheet).Range["A4", endCell];
                        DrawBorders(border);
                        break;
                    default:
                        // Every other type is framed as one grid over the whole written range.
                        DrawBorders(exportRange);
                        break;
                }

                switch (tData.Item2)
                {
                    // The control sheet colors the fixed cells A1, A3 and A5:C5, matching a layout
                    // with header cells at those addresses.
                    case SHEET_TYPE.Ctrl:
                        headerCells = ((_Worksheet)worksheet).Range["A1", Type.Missing];
                        interior = headerCells.Interior;
                        interior.Color = Define.ColHeaderColor1;

                        // Each intermediate Interior and Range is released before the variables
                        // are reused, leaving only the last pair for the finally.
                        Marshal.ReleaseComObject(interior);
                        interior = null;
                        Marshal.ReleaseComObject(headerCells);
                        headerCells = null;
                        headerCells = ((_Worksheet)worksheet).Range["A3", Type.Missing];
                        interior = headerCells.Interior;
                        interior.Color = Define.ColHeaderColor1;

                        Marshal.ReleaseComObject(interior);
                        interior = null;
                        Marshal.ReleaseComObject(headerCells);
                        headerCells = null;

                        headerCells = ((_Worksheet)worksheet).Range["A5:C5", Type.Missing];
                        interior = headerCells.Interior;
                        interior.Color = Define.ColHeaderColor1;
                        break;
                    case SHEET_TYPE.KeyLst_Lyr:
                    case SHEET_TYPE.AssignCond_Lyr:
                    case SHEET_TYPE.Lst:
                        // Row 1 of the written range, which is also sheet row 1, gets the
                        // column-header color.
                        headerCells = rows[1, Type.Missing];
                        interior = headerCells.Interior;
                        interior.Color = Define.ColHeaderColor1;
                        break;
                    case SHEET_TYPE.KeyLst_ProSetDef:
                    case SHEET_TYPE.AssignCond_ProSetDef:
                        // Rows 1 to 3 of column A get a red font, and row 4 gets the column-header
                        // fill.
                        headerCells = ((_Worksheet)worksheet).Range["A1", "A3"];
                        font = headerCells.Font;
                        font.Color = Define.FontClr;

                        Marshal.ReleaseComObject(font);
                        font = null;
                        Marshal.ReleaseComObject(headerCells);
                        headerCells = null;

                        headerCells = rows[4, Type.Missing];
                        interior = headerCells.Interior;
                        interior.Color = Define.ColHeaderColor1;
                        break;
                    case SHEET_TYPE.Tpl:
                        // For a template the header rows run from column B to the last written
                        // column: with 6 columns, B1:F1 gets the second header color and B2:F2 the
                        // first, both centered.
                        interHdCells = cells[1, columns.Count];
                        headerCells = ((_Worksheet)worksheet).Range["B1", interHdCells];
                        interior = headerCells.Interior;
                        interior.Color = Define.ColHeaderColor2;
                        headerCells.HorizontalAlignment = XlHAlign.xlHAlignCenter;

                        Marshal.ReleaseComObject(interior);
                        interior = null;
                        Marshal.ReleaseComObject(headerCells);
                        headerCells = null;
                        Marshal.ReleaseComObject(interHdCells);
                        interHdCells = null;

                        interHdCells = cells[2, columns.Count];
                        headerCells = ((_Worksheet)worksheet).Range["B2", interHdCells];
                        interior = headerCells.Interior;
                        interior.Color = Define.ColHeaderColor1;
                        headerCells.HorizontalAlignment = XlHAlign.xlHAlignCenter;

                        Marshal.ReleaseComObject(interior);
                        interior = null;
                        Marshal.ReleaseComObject(headerCells);
                        headerCells = null;

                        // A1:A8 get the row-header gray, regardless of how many rows were written.
                        headerCells = ((_Worksheet)worksheet).Range["A1:A8", Type.Missing];
                        interior = headerCells.Interior;
                        interior.Color = Define.RowHeaderColor;
                        break;
                    case SHEET_TYPE.Alias:
                    case SHEET_TYPE.InfoExport:
                        //エイリアスリストは注意書などがないので列見出しのみ色を付ける
                        headerCells = rows[1, Type.Missing];
                        interior = headerCells.Interior;
                        interior.Color = Define.ColHeaderColor2;
                        break;
                }


            }
            finally
            {
                // The finally releases any of the reused variables that still hold an object,
                // including those left after an exception part-way through.
                if (interior != null)
                {
                    Marshal.ReleaseComObject(interior);
                    interior = null;
                }
                if (font != null)
                {
                    Marshal.ReleaseComObject(font);
                    font = null;
                }
                if (headerCells != null)
                {
                    Marshal.ReleaseComObject(headerCells);
                    headerCells = null;
                }
                if (interHdCells != null)
                {
                    Marshal.ReleaseComObject(interHdCells);
                    interHdCells = null;
                }
                if (border != null)
                {
                    Marshal.ReleaseComObject(border);
                    border = null;
                }
                if (columns != null)
                {
                    Marshal.ReleaseComObject(columns);
                    columns = null;
                }
                if (rows != null)
                {
                    Marshal.ReleaseComObject(rows);
                    rows = null;
                }
                if (infoColumn != null)
                {
                    Marshal.ReleaseComObject(infoColumn);
                    infoColumn = null;
                }
                if (infoRange != null)
                {
                    Marshal.ReleaseComObject(infoRange);
                    infoRange = null;
                }
                if (exportRange != null)
                {
                    Marshal.ReleaseComObject(exportRange);
                    exportRange = null;
                }
                if (endCell != null)
                {
                    Marshal.ReleaseComObject(endCell);
                    endCell = null;
                }
                if (cells != null)
                {
                    Marshal.ReleaseComObject(cells);
                    cells = null;
                }
            }
        }

        /// <summary>
        /// 指定された範囲に罫線を引く
        /// </summary>
        /// <param name="range">範囲</param>
        private static void DrawBorders(Microsoft.Office.Interop.Excel.Range range)
        {
            Borders borders = null;
            Border border = null;
            try
            {
                // The four outer edges and the inside vertical and horizontal lines are all set
                // continuous, which draws a full grid over the range.
                borders = range.Borders;
                border = borders[XlBordersIndex.xlEdgeLeft];
                border.LineStyle = XlLineStyle.xlContinuous;
                // Each Border is released before the next is fetched, so at most one is held; the
                // finally releases the last one or any left by an exception.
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

        /// <summary>
        /// Excelファイルの不要なシートを削除
        /// </summary>
        /// <param name="strPath">対象Excelファイルパス</param>
        /// <param name="strUndeletedSheets">削除しないシート名のリスト</param>
        /// <param name="strDeletedSheets">削除したシート名のリスト</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>-1：内部エラー、0：失敗、1：ファイルが存在しない、またはシートを全削除でファイルを削除、2：不要なシートを削除</returns>
        public static int DeleteSheets(string strPath, List<string> strUndeletedSheets, out List<string> strDeletedSheets, out string strErrMsg)
        {
            // Both outs are set first; strDeletedSheets lists every sheet name that was not kept,
            // including the one whose removal deletes the file.
            strDeletedSheets = new List<string>();
            strErrMsg = "";

            // The read-only attribute is cleared before Excel opens the file and restored in the
            // finally on every path.
            CheckExportFile(strPath, out bool bExists, out bool bWasReadOnly);

            // A missing file returns 1, the same code as deleting the whole file, with nothing
            // deleted.
            if (!bExists) return 1;

            Application excelApp = null;
            Workbooks workbooks = null;
            Workbook workbook = null;
            Sheets sheets = null;
            Worksheet sheet = null;
            bool bDelete = false;

            try
            {
                if (Common.IsExcel(strPath) == false)
                {
                    strErrMsg = strPath + "はExcelファイルではありません。";
                    return 0;
                }
                try
                {
                    excelApp = new Application();
                    excelApp.Visible = false; //Excelを表示しない
                    excelApp.DisplayAlerts = false;
                }
                catch
                {
                    strErrMsg = strPath + "の不要なシートの削除時に、Excelアプリケーションの起動に失敗しました。";
                    return 0;
                }
                workbooks = excelApp.Workbooks;
                // The protected flag is passed as true, so a book that opens without a password is
                // saved with the password below.
                if (!OpenWorkbook(workbooks, strPath, true, out workbook, out bool bSaveAsWithPass, out strErrMsg)) return 0;
                sheets = workbook.Worksheets;
                for (int i = 1; i <= sheets.Count; i++)
                {
                    try
                    {
                        sheet = sheets[i];
                        // List.Contains compares names exactly, so only sheets named exactly as in
                        // the keep list survive.
                        if (!strUndeletedSheets.Contains(sheet.Name))
                        {
                            strDeletedSheets.Add(sheet.Name);
                            // A workbook cannot lose its only sheet, so when the last remaining
                            // sheet is unwanted the loop stops and the whole file is marked for
                            // deletion instead.
                            if (sheets.Count == 1)
                            {
                                bDelete = true;
                                break;
                            }
                            sheet.Delete();
                            // Deleting shifts the later sheets down one index, so i steps back;
                            // with sheets A, B, C and keep list [B], A is deleted, B is kept at
                            // index 1, then C is deleted.
                            i--;
                        }
                    }
                    finally
                    {
                        if (sheet != null)
                        {
                            Marshal.ReleaseComObject(sheet);
                            sheet = null;
                        }
                    }
                }
                // The book is saved even when it is about to be deleted; the password is added
                // only when the book opened without one.
                if (bSaveAsWithPass)
                {
                    workbook.SaveAs(strPath, Type.Missing, Define.strPass, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                else
                {
                    workbook.Save();
                }
            }
            catch
            {
                // Any COM error returns -1 after cleanup; sheets already deleted are not saved.
                strErrMsg = strPath + "の不要なシートの削除中にエラーが発生しました。";
                return -1;
            }
            finally
            {
                // Cleanup runs on every return, including the early 0 results.
                if (sheet != null)
                {
                    Marshal.ReleaseComObject(sheet);
                    sheet = null;
                }
                if (sheets != null)
                {
                    Marshal.ReleaseComObject(sheets);
                    sheets = null;
                }
                if (workbook != null)
                {
                    workbook.Close();
                    Marshal.ReleaseComObject(workbook);
                    workbook = null;
                }
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                    workbooks = null;
                }
                if (excelApp != null)
                {
                    excelApp.DisplayAlerts = true; //画面に「ファイルへの変更を保存しますか」のようなダイアログを表示させるかどうか設定
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                    excelApp = null;
                }
                // The read-only attribute is restored on every exit path, including the early
                // returns.
                SetReadOnlyFile(strPath, bWasReadOnly);
            }
            // When every sheet was unwanted, the file is removed after Excel has closed it, and
            // the message reports the deletion even though the result is 1.
            if (bDelete)
            {
                strErrMsg = strPath + "を削除しました。";
                Common.DeleteFile(strPath);
                return 1;
            }
            return 2;
        }

        /// <summary>
        /// Excelファイルのシートのリネーム・不要なシートの削除
        /// </summary>
        /// <param name="strPath">対象Excelファイルパス</param>
        /// <param name="dictBeforeAndAfterName">変更前をキー、変更後の名前を値としたディクショナリ</param>
        /// <param name="strAfterNames_Result">変更後のシート名のリスト</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>エラーコード</returns>
        public static int RenameAndDeleteUnwantedSheets(string strPath, Dictionary<string, string> dictBeforeAndAfterName, out List<string> strAfterNames_Result, out string strErrMsg)
        {
            // On return the list holds the new names in the order the sheets stood after the
            // renaming.
            strAfterNames_Result = new List<string>();
            strErrMsg = "";

            // As in DeleteSheets, the read-only attribute is cleared before opening; here it is
            // restored only if the file is not deleted.
            CheckExportFile(strPath, out bool bExists, out bool bWasReadOnly);

            // A missing file is reported as 1, the same code as a completed rename.
            if (!bExists) return 1;

            Application excelApp = null;
            Workbooks workbooks = null;
            Workbook workbook = null;
            Sheets sheets = null;
            Worksheet sheet = null;
            bool bDelete = false;

            try
            {
                if (Common.IsExcel(strPath) == false)
                {
                    strErrMsg = strPath + "はExcelファイルではありません。";
                    return 0;
                }
                try
                {
                    excelApp = new Application();
                    excelApp.Visible = false; //Excelを表示しない
                    excelApp.DisplayAlerts = false;
                }
                catch
                {
                    strErrMsg = strPath + "のシートのリネーム・不要なシートの削除時に、Excelアプリケーションの起動に失敗しました。";
                    return 0;
                }
                workbooks = excelApp.Workbooks;
                // The protected flag is true, so a book that opens without a password is saved
                // with the password.
                if (!OpenWorkbook(workbooks, strPath, true, out workbook, out bool bSaveAsWithPass, out strErrMsg)) return 0;
                sheets = workbook.Worksheets;

                //リネーム漏れを防ぐために元の名前をキーにリストに格納
                Dictionary<string, string> dictSheetNameAndRandomName = new Dictionary<string, string>();
                // Every current sheet name is recorded as a key before any renaming, so each sheet
                // can be traced back to its original name after it takes a temporary name.
                for (int i = 1; i <= sheets.Count; i++)
                {
                    sheet = sheets[i];
                    dictSheetNameAndRandomName.Add(sheet.Name, "");
                    Marshal.ReleaseComObject(sheet);
                    sheet = null;
                }

                //リネーム
                for (int i = 1; i <= sheets.Count; i++)
                {
                    // Renaming happens in two passes because Excel rejects a name another sheet
                    // already has: swapping A→B and B→A directly would collide, so every sheet
                    // first takes a unique temporary name.
                    bool bIsSeted = false;
                    int iRetry = 0;
                    // Up to one billion candidates are tried per sheet; a candidate must differ
                    // from every old and new name in the mapping, from every original name and
                    // from every temporary name already assigned.
                    while (iRetry < 1000000000)
                    {
                        // The temporary names are 15 digits, within Excel's 31-character limit for
                        // sheet names.
                        string strNewSheetName = GetRandomStr();
                        if (!dictBeforeAndAfterName.ContainsKey(strNewSheetName)
                            && !dictBeforeAndAfterName.ContainsValue(strNewSheetName)
                            && !dictSheetNameAndRandomName.ContainsKey(strNewSheetName)
                            && !dictSheetNameAndRandomName.ContainsValue(strNewSheetName))
                        {
                            bIsSeted = true;
                            sheet = sheets[i];
                            // The temporary name is stored against the sheet's original name for
                            // the reverse lookup in the next pass.
                            dictSheetNameAndRandomName[sheet.Name] = strNewSheetName;
                            sheet.Name = strNewSheetName;
                            Marshal.ReleaseComObject(sheet);
                            sheet = null;
                            break;
                        }
                        iRetry++;
                    }
                    if (bIsSeted == false)
                    {
                        // If no free name is found, 0 is returned before the save step.
                        strErrMsg = strPath + "のシート名のリネームに失敗しました。";
                        return 0;
                    }
                }

                // Second pass: each sheet is looked up by its temporary name to find its original
                // name, then either renamed to its target or deleted.
                for (int i = 1; i <= sheets.Count; i++)
                {
                    try
                    {
                        sheet = sheets[i];
                        // Reverse lookup from temporary name to original name; the swap A→B, B→A
                        // becomes A→r1→B and B→r2→A.
                        string strOldSheetName = dictSheetNameAndRandomName.FirstOrDefault(d => d.Value == sheet.Name).Key;
                        if (dictBeforeAndAfterName.ContainsKey(strOldSheetName))
                        {
                            sheet.Name = dictBeforeAndAfterName[strOldSheetName];
                            // Only renamed sheets are reported; deleted sheets do not appear in
                            // the result.
                            strAfterNames_Result.Add(dictBeforeAndAfterName[strOldSheetName]);
                        }
                        else
                        {
                            // As in DeleteSheets, the last remaining sheet cannot be deleted, so
                            // the file is marked for deletion instead.
                            if (sheets.Count == 1)
                            {
                                bDelete = true;
                                break;
                            }
                            sheet.Delete();
                            // Deletion shifts the later sheets down, so the index steps back to
                            // visit the sheet that moved into this slot.
                            i--;
                        }
                    }
                    finally
                    {
                        if (sheet != null)
                        {
                            Marshal.ReleaseComObject(sheet);
                            sheet = null;
                        }
                    }
                }

                // The workbook is saved even when the file is about to be deleted.
                if (bSaveAsWithPass)
                {
                    workbook.SaveAs(strPath, Type.Missing, Define.strPass, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                else
                {
                    workbook.Save();
                }
            }
            catch
            {
                // Any COM error during renaming or deleting returns -1 after cleanup.
                strErrMsg = strPath + "のシートのリネーム中にエラーが発生しました。";
                return -1;
            }
            finally
            {
                if (sheet != null)
                {
                    Marshal.ReleaseComObject(sheet);
                    sheet = null;
                }
                if (sheets != null)
                {
                    Marshal.ReleaseComObject(sheets);
                    sheets = null;
                }
                if (workbook != null)
                {
                    workbook.Close();
                    Marshal.ReleaseComObject(workbook);
                    workbook = null;
                }
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                    workbooks = null;
                }
                if (excelApp != null)
                {
                    excelApp.DisplayAlerts = true; //画面に「ファイルへの変更を保存しますか」のようなダイアログを表示させるかどうか設定
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                    excelApp = null;
                }
                // The read-only attribute is not restored on a file that is about to be deleted.
                if (!bDelete)
                {
                    SetReadOnlyFile(strPath, bWasReadOnly);
                }
            }
            if (bDelete)
            {
                Common.DeleteFile(strPath);
            }
            // Returns 1 for a missing file, a completed rename, and a deleted file alike.
            return 1;
        }

        /// <summary>
        /// Produces a 15-digit decimal string used as a temporary sheet name.
        /// </summary>
        private static string GetRandomStr()
        {
            string strResult = "";
            // The seed starts at the current tick count, and each digit comes from a new Random
            // seeded one higher than the previous digit's seed.
            int iSeed = Environment.TickCount;
            for (int i = 0; i < 15; i++)
            {
                Random rnd = new Random(iSeed++);
                // Next(0, 10) yields one digit from 0 to 9.
                strResult += rnd.Next(0, 10).ToString();
            }
            return strResult;
        }

        /// <summary>
        /// Excelファイルをブックで開く
        /// </summary>
        /// <param name="workbooks">Excelのブックコレクション</param>
        /// <param name="strPath">対象Excelファイルパス</param>
        /// <param name="bIsProtectedFile">パスワードでロックされたファイルかどうか</param>
        /// <param name="workbook">ブック</param>
        /// <param name="bSaveAsWithPass">パスワード付きで保存するかどうか</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：成功、false：失敗</returns>
        private static bool OpenWorkbook(Workbooks workbooks, string strPath, bool bIsProtectedFile, out Workbook workbook, out bool bSaveAsWithPass, out string strErrMsg)
        {
            strErrMsg = "";
            bSaveAsWithPass = false;
            workbook = null;
            try
            {
                // The fifth Open argument is the password; an empty password is tried first so
                // that books without protection open without it.
                workbook = workbooks.Open(strPath, Type.Missing, Type.Missing, Type.Missing, "", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // The save-with-password flag is set only when the book opened without a password
                // and the caller asked for protection.
                if (bIsProtectedFile)
                {
                    bSaveAsWithPass = true;
                }
                return true;
            }
            catch
            {
                // The first failure is ignored so the open can be retried with the fixed password.
                ;
            }

            try
            {
                // This retry opens a book already protected with the fixed password; the flag
                // stays false, so callers save such a book with plain Save.
                workbook = workbooks.Open(strPath, Type.Missing, Type.Missing, Type.Missing, Define.strPass, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                return true;
            }
            catch
            {
                // Both attempts failed; the message names the file and the method returns false.
                strErrMsg = strPath + "のオープンに失敗しました。";
            }
            return false;
        }



        #endregion

        #region 確認ファイルのExcel出力、入力

        /// <summary>
        /// 確認ファイルのパスを取得
        /// </summary>
        /// <param name="strCurDir">現在のディレクトリパス</param>
        /// <param name="strDocFileName">図面ファイル名</param>
        /// <param name="strAssignCondPath">確認ファイルパス</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：確認ファイルパスの取得に成功、false：確認ファイルパスの取得に失敗</returns>
        public static bool GetFileFolderPath(string strCurDir, string strDocFileName, out string strAssignCondPath, out string strErrMsg)
        {
            strAssignCondPath = "";
            // The base name of the drawing is joined with 確認ファイル with no separator or extension:
            // "Plan.dwg" gives strCurDir\Plan確認ファイル.
            switch (Common.TryCombine(strCurDir, Path.GetFileNameWithoutExtension(strDocFileName) + "確認ファイル", out strAssignCondPath))
            {
                case -1:
                    strErrMsg = "確認ファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "確認ファイルパス[" + strAssignCondPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            // On success the message is null, unlike the other path builders, which leave it
            // empty.
            strErrMsg = null;
            return true;
        }


        /// <summary>
        /// シートを全て取得する
        /// </summary>
        /// <param name="strPath">ファイルパス</param>
        /// <param name="dictSheetAndDatas">シート名をキー、セルを値としたディクショナリ</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：成功、false：失敗</returns>
        public static bool ImportALLSheets(string strPath, out Dictionary<string, object[,]> dictSheetAndDatas, out string strErrMsg)
        {
            dictSheetAndDatas = null;
            strErrMsg = "";
            // Uses the reader without progress display; both the internal-error and failure codes
            // return the last stored message.
            switch (ImportExcelAllBooks(new List<string>() { strPath }, out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas, out Dictionary<string, string> dictPathAndErrMsg))
            {
                case -2:
                case 0:
                    strErrMsg = dictPathAndErrMsg.Last().Value;
                    return false;
                case -1:
                    strErrMsg = strPath + "の読み込み時に、" + Define.strErrMsg_ExcelAppStart;
                    return false;
                default:

                    // Returns a copy of the single book's sheet dictionary.
                    dictSheetAndDatas = new Dictionary<string, object[,]>(dictPathAndDatas.First().Value);
                    return true;
            }
        }

        /// <summary>
        /// Excelファイルから全シートの内容をインポート
        /// </summary>
        /// <param name="strPaths">対象のExcelファイルパスのリスト</param>
        /// <param name="dictPathAndDatas">Excelファイルパス、ファイルの内容</param>
        /// <param name="dictPathAndErrMsg">読み込みに失敗したExcelファイルのパスをキー、エラーメッセージを値としたディクショナリ</param>
        /// <param name="formPrg">FormProgressインスタンス</param>
        /// <returns>1：成功、0：失敗、-1：エラー、-2：内部エラー</returns>
        public static int ImportExcelAllBooks(List<string> strPaths, out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas, out Dictionary<string, string> dictPathAndErrMsg, FormProgress formPrg = null)
        {
            // Both outs are created first so callers can inspect them on any result code.
            dictPathAndDatas = new Dictionary<string, Dictionary<string, object[,]>>();
            dictPathAndErrMsg = new Dictionary<string, string>();

            Application excelApp = null;
            Workbooks workbooks = null;

            Workbook workbook = null;
            Sheets sheets = null;
            try
            {
                // Excel startup is not in a separate try, so the outer catch reports any exception
                // outside the per-file try as a start failure with -1.
                excelApp = new Application();
                excelApp.Visible = false; //Excelを表示しない
                excelApp.DisplayAlerts = false;
                workbooks = excelApp.Workbooks;
                foreach (string strPath in strPaths)
                {
                    // Progress is optional; only the action text is updated, never the progress
                    // value.
                    if (formPrg != null)
                    {
                        formPrg.PrgAction = strPath + "を読み込んでいます。";
                    }
                    if (dictPathAndDatas.ContainsKey(strPath))
                        continue;
                    // Reset for each file so the finally does not act on the previous file's book.
                    workbook = null;
                    sheets = null;

                    try
                    {
                        if (File.Exists(strPath) == false)
                        {
                            dictPathAndErrMsg.Add(strPath, strPath + "が存在しません。");
                            continue;
                        }
                        if (Common.IsExcel(strPath) == false)
                        {
                            dictPathAndErrMsg.Add(strPath, strPath + "はExcelファイルではありません。");
                            continue;
                        }
                        // Opened read-only and without the protected flag; the save flag is
                        // ignored because nothing is saved.
                        if (!OpenWorkbook(workbooks, strPath, true, false, out workbook, out bool bSaveAsPass, out string strErrMsg_OpenWorkbook))
                        {
                            dictPathAndErrMsg.Add(strPath, strErrMsg_OpenWorkbook);
                            continue;
                        }
                        sheets = workbook.Worksheets;
                        Dictionary<string, object[,]> dictSheetAndDatas = new Dictionary<string, object[,]>();
                        for (int i = 1; i <= sheets.Count; i++)
                        {
                            Worksheet sheet = null;
                            Microsoft.Office.Interop.Excel.Range usedRange = null;
                            Microsoft.Office.Interop.Excel.Range cells = null;
                            Microsoft.Office.Interop.Excel.Range lastCell = null;
                            Microsoft.Office.Interop.Excel.Range usedLastCell = null;
                            try
                            {
                                sheet = sheets[i];
                                usedRange = sheet.UsedRange;
                                // As in ImportExcelBook, empty sheets are skipped and each stored
                                // array starts at A1 and is 1-based.
                                if (!SearchTextCell("*", usedRange, XlSearchDirection.xlPrevious, out (int row, int col) lastRowAndCol)) continue;
                                cells = sheet.Cells;
                                lastCell = cells[lastRowAndCol.row, lastRowAndCol.col];
                                usedLastCell = sheet.Range["A1", lastCell];
                                object[,] objBuffer = null;
                                if (usedLastCell.Cells.Count < 2)
                                {
                                    objBuffer = Make2DArray(1, 1, 1, 1);
                                    objBuffer[1, 1] = usedLastCell.Value;
                                }
                                else
                                {
                                    objBuffer = (object[,])usedLastCell.Value;
                                }
                                dictSheetAndDatas.Add(sheet.Name, objBuffer);
                            }
                            finally
                            {
                                if (usedLastCell != null)
                                {
                                    Marshal.ReleaseComObject(usedLastCell);
                                    usedLastCell = null;
                                }
                                if (lastCell != null)
                                {
                                    Marshal.ReleaseComObject(lastCell);
                                    lastCell = null;
                                }
                                if (cells != null)
                                {
                                    Marshal.ReleaseComObject(cells);
                                    cells = null;
                                }
                                if (usedRange != null)
                                {
                                    Marshal.ReleaseComObject(usedRange);
                                    usedRange = null;
                                }
                                if (sheet != null)
                                {
                                    Marshal.ReleaseComObject(sheet);
                                    sheet = null;
                                }
                            }
                        }
                        // A book whose sheets are all empty is recorded as an error and the loop
                        // moves on.
                        if (dictSheetAndDatas == null || dictSheetAndDatas.Count == 0)
                        {
                            dictPathAndErrMsg.Add(strPath, strPath + "の全シートの読み込みに失敗しました。");
                            continue;
                        }
                        dictPathAndDatas.Add(strPath, dictSheetAndDatas);
                    }
                    catch
                    {
                        dictPathAndErrMsg.Add(strPath, strPath + "の読み込み中にエラーが発生しました。");
                        // An exception in any single file ends the batch with -2 after recording
                        // that file's message.
                        return -2;
                    }
                    finally
                    {
                        if (sheets != null)
                        {
                            Marshal.ReleaseComObject(sheets);
                            sheets = null;
                        }
                        if (workbook != null)
                        {
                            workbook.Close();
                            Marshal.ReleaseComObject(workbook);
                            workbook = null;
                        }
                    }
                }
            }
            catch
            {
                dictPathAndErrMsg.Add("strErrMsg_ExcelAppStart", "Excelアプリケーションの起動に失敗しました。");
                return -1;
            }
            finally
            {
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                    workbooks = null;
                }
                if (excelApp != null)
                {
                    excelApp.DisplayAlerts = true;
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                    excelApp = null;
                }
            }
            // 0 if any file failed, even when others succeeded.
            if (dictPathAndErrMsg.Count > 0) return 0;
            return 1;
        }

        /// <summary>
        /// 確認ファイルのシートを1つ読み込む
        /// </summary>
        /// <param name="strPath">ファイルパス</param>
        /// <param name="dictSheetAndDatas">インポートしたExcelファイルの内容</param>
        /// <returns>true：成功、false：失敗</returns>
        public static bool ImportConfirmationSheets(string strPath, out Dictionary<string, object[,]> dictSheetAndDatas)
        {
            dictSheetAndDatas = null;
            // Only the result code and the first book's sheets are used; the error text and group
            // names are discarded.
            switch (ImportExcelConfirmationBooks(new List<string>() { strPath }, out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas, out string strErrMsg, out List<string> lstGrpNames))
            {
                case -2:
                case 0:
                    return false;
                case -1:
                    return false;
                default:
                    // A result of 1 can still come with no books, for example when every sheet of
                    // the file was empty, so that case returns false.
                    if (dictPathAndDatas.Count != 0)
                    {
                        dictSheetAndDatas = new Dictionary<string, object[,]>(dictPathAndDatas.First().Value);
                        return true;
                    }
                    return false;
            }
        }

        /// <summary>
        /// 確認ファイルから全シートの内容をインポート
        /// </summary>
        /// <param name="strPaths">対象のExcelファイルパスのリスト</param>
        /// <param name="dictPathAndDatas">Excelファイルパス、ファイルの内容</param>
        /// <param name="dictPathAndErrMsg">エラーメッセージ</param>
        /// <param name="lstGrpNames">確認ファイルの対象グループ名のリスト</param>
        /// <param name="formPrg">FormProgressインスタンス</param>
        /// <param name="strDocPath">図面ファイルパス</param>
        /// <param name="xmlData">XMLデータ</param>
        /// <returns>1：成功、0：失敗、-1：エラー、-2：内部エラー</returns>
        public static int ImportExcelConfirmationBooks(List<string> strPaths, out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas, out string dictPathAndErrMsg, out List<string> lstGrpNames, FormProgress formPrg = null, string strDocPath = null, XmlData xmlData = null)
        {
            // Unlike the other readers, the error is a single string: each failure overwrites it,
            // so only the last message survives, and any non-empty message makes the result 0.
            dictPathAndDatas = new Dictionary<string, Dictionary<string, object[,]>>();
            dictPathAndErrMsg = "";
            lstGrpNames = new List<string>();
            Application excelApp = null;
            Workbooks workbooks = null;

            // With no drawing path the base name is empty, and Contains("") is always true, so the
            // A1 check then accepts any text.
            if (strDocPath == null) strDocPath = "";
            string strFileName = Path.GetFileNameWithoutExtension(strDocPath);

            try
            {
                excelApp = new Application();
                excelApp.Visible = false; //Excelを表示しない
                excelApp.DisplayAlerts = false;
                workbooks = excelApp.Workbooks;
                if (formPrg != null)
                {
                    // Progress advances once per path in the outer finally, including duplicates
                    // and skipped files.
                    formPrg.InitPrgValue(strPaths.Count);
                }
                foreach (string strPath in strPaths)
                {
                    try
                    {
                        if (dictPathAndDatas.ContainsKey(strPath))
                            continue;

                        Workbook workbook = null;
                        Sheets sheets = null;
                        try
                        {
                            if (File.Exists(strPath) == false)
                            {
                                dictPathAndErrMsg = strPath + "が存在しません。";
                                continue;
                            }
                            if (Common.IsExcel(strPath) == false)
                            {
                                dictPathAndErrMsg = strPath + "はExcelファイルではありません。";
                                continue;
                            }
                            // Read-only open; nothing is written back.
                            if (!OpenWorkbook(workbooks, strPath, true, false, out workbook, out bool bSaveAsPass, out string strErrMsg_OpenWorkbook))
                            {
                                dictPathAndErrMsg = (strErrMsg_OpenWorkbook);
                                continue;
                            }
                            sheets = workbook.Worksheets;
                            Dictionary<string, object[,]> dictSheetAndDatas = new Dictionary<string, object[,]>();

                            // The sheet variables are declared outside the sheet loop and released
                            // in one finally after the loop ends.
                            int i = 1;
                            Worksheet sheet = null;
                            Microsoft.Office.Interop.Excel.Range usedRange = null;
                            Microsoft.Office.Interop.Excel.Range cells = null;
                            Microsoft.Office.Interop.Excel.Range lastCell = null;
                            Microsoft.Office.Interop.Excel.Range usedLastCell = null;
                            try
                            {
                                string strGrpName = "";
                                bool bIsConfirmation = true;
                                for (; i <= sheets.Count; i++)
                                {
                                    sheet = sheets[i];
                                    usedRange = sheet.UsedRange;
                                    // An empty sheet ends the check for this book as not a
                                    // confirmation file, without setting any message.
                                    if (!SearchTextCell("*", usedRange, XlSearchDirection.xlPrevious, out (int row, int col) lastRowAndCol))
                                    {
                                        bIsConfirmation = false;
                                        break;
                                    }
                                    cells = sheet.Cells;
                                    // Only A1:A4 are read, so each stored array is 4x1 and holds
                                    // the four header cells.
                                    lastCell = cells[4, 1];
                                    usedLastCell = sheet.Range["A1", lastCell];
                                    object[,] objBuffer = null;
                                    if (usedLastCell.Cells.Count < 2)
                                    {
                                        objBuffer = Make2DArray(1, 1, 1, 1);
                                        objBuffer[1, 1] = usedLastCell.Value;
                                    }
                                    else
                                    {
                                        objBuffer = (object[,])usedLastCell.Value;
                                    }
                                    // A sheet with an empty name marks the book as not a
                                    // confirmation file.
                                    if (Common.IsNullOrEmpty(sheet.Name)) 
                                    {
                                        dictPathAndErrMsg = "選択されたファイルの中に確認ファイルではないものがあります。";
                                        bIsConfirmation = false;
                                        break;
                                    }
                                    if (!dictSheetAndDatas.ContainsKey(sheet.Name)) dictSheetAndDatas.Add(sheet.Name, objBuffer);
                                    // All four header cells must hold values, otherwise the book
                                    // is not a confirmation file.
                                    if (cells[1, 1].Value != null && cells[2, 1].Value != null && cells[3, 1].Value != null && cells[4, 1].Value != null)
                                    {
                                        // A1 must contain the drawing's base name, A2 the label
                                        // ファイル名 - オブジェクトハンドル, A3 the text 文字 and A4 a 0; a
                                        // mismatch marks the book and stops checking its sheets.
                                        if (cells[1, 1].Value.ToString().Contains(strFileName) && cells[2, 1].Value.ToString().Contains("ファイル名 - オブジェクトハンドル") && cells[3, 1].Value.ToString().Contains("文字") && cells[4, 1].Value.ToString().Contains("0"))
                                        {
                                            // The target group is resolved from the sheet name
                                            // through xmlData; a failure marks the book but does
                                            // not stop the loop, and a later sheet can overwrite
                                            // strGrpName.
                                            if (!Common.GetTargetGrpFromCheckSheet(xmlData, sheet.Name, out strGrpName, out string strErrMsg_GetTargetGrp))
                                            {
                                                dictPathAndErrMsg = "選択されたファイルの中に確認ファイルではないものがあります。";
                                                bIsConfirmation = false;
                                            }
                                        }
                                        else
                                        {
                                            dictPathAndErrMsg = "選択されたファイルの中に確認ファイルではないものがあります。";
                                            bIsConfirmation = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        dictPathAndErrMsg = "選択されたファイルの中に確認ファイルではないものがあります。";
                                        bIsConfirmation = false;
                                        break;
                                    }
                                }
                                // After all sheets, a confirmation book registers its group once;
                                // the else branch also runs when the group name is empty, not only
                                // when a group appears twice.
                                if (bIsConfirmation)
                                {
                                    if (strGrpName != "" && !lstGrpNames.Contains(strGrpName)) lstGrpNames.Add(strGrpName);
                                    else
                                    {
                                        dictPathAndErrMsg = $"グループ＝[{strGrpName}]に対して複数の確認ファイルが指定されています。";
                                    }
                                }
                            }
                            finally
                            {
                                if (usedLastCell != null)
                                {
                                    Marshal.ReleaseComObject(usedLastCell);
                                    usedLastCell = null;
                                }
                                if (lastCell != null)
                                {
                                    Marshal.ReleaseComObject(lastCell);
                                    lastCell = null;
                                }
                                if (cells != null)
                                {
                                    Marshal.ReleaseComObject(cells);
                                    cells = null;
                                }
                                if (usedRange != null)
                                {
                                    Marshal.ReleaseComObject(usedRange);
                                    usedRange = null;
                                }
                                if (sheet != null)
                                {
                                    Marshal.ReleaseComObject(sheet);
                                    sheet = null;
                                }
                            }

                            // Books with no stored sheets are skipped silently; a book that failed
                            // the checks is still added if any sheet was stored before the check
                            // failed.
                            if (dictSheetAndDatas == null || dictSheetAndDatas.Count == 0)
                            {
                                continue;
                            }
                            dictPathAndDatas.Add(strPath, dictSheetAndDatas);
                        }
                        catch
                        {
                            // An exception in a file ends the batch with -2 without setting a
                            // message.
                            return -2;
                        }
                        finally
                        {
                            if (sheets != null)
                            {
                                Marshal.ReleaseComObject(sheets);
                                sheets = null;
                            }
                            if (workbook != null)
                            {
                                workbook.Close();
                                Marshal.ReleaseComObject(workbook);
                                workbook = null;
                            }
                        }
                    }
                    finally
                    {
                        if (formPrg != null)
                        {
                            formPrg.UpdatePrgValue();
                        }
                    }
                }
            }
            catch
            {
                // Excel startup failure, or any exception outside the per-file handling, returns
                // -1 with the start-failure message.
                dictPathAndErrMsg = "Excelアプリケーションの起動に失敗しました。";
                return -1;
            }
            finally
            {
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                    workbooks = null;
                }
                if (excelApp != null)
                {
                    excelApp.DisplayAlerts = true;
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                    excelApp = null;
                }
            }
            // Any message, including one for a repeated group, makes the result 0.
            if (dictPathAndErrMsg != "") return 0;
            return 1;
        }

        /// <summary>
        /// Excelファイルをブックで開く
        /// </summary>
        /// <param name="workbooks">Excelのブックコレクション</param>
        /// <param name="strPath">対象Excelファイルパス</param>
        /// <param name="bOpenReadOnly">読み取り専用で開くかどうか</param>
        /// <param name="bIsProtectedFile">パスワードでロックされたファイルかどうか</param>
        /// <param name="workbook">ブック</param>
        /// <param name="bSaveAsWithPass">パスワード付きで保存するかどうか</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <returns>true：成功、false：失敗</returns>
        private static bool OpenWorkbook(Workbooks workbooks, string strPath, bool bOpenReadOnly, bool bIsProtectedFile, out Workbook workbook, out bool bSaveAsWithPass, out string strErrMsg)
        {
            strErrMsg = "";
            workbook = null;
            bSaveAsWithPass = false;
            try
            {
                // The read-only flag is boxed into an object because the interop Open takes object
                // parameters; it is the third argument, ReadOnly.
                object objBuffer = bOpenReadOnly;
                workbook = workbooks.Open(strPath, Type.Missing, objBuffer, Type.Missing, "", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // As in the six-argument overload, the save-with-password flag is set only when
                // the book opened without a password and the caller asked for protection.
                if (bIsProtectedFile)
                {
                    bSaveAsWithPass = true;
                }
                return true;
            }
            catch
            {
                ;
            }
            try
            {
                object objBuffer = bOpenReadOnly;
                // The retry with the fixed password keeps the same read-only choice and leaves the
                // save flag false.
                workbook = workbooks.Open(strPath, Type.Missing, objBuffer, Type.Missing, Define.strPass, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                return true;
            }
            catch
            {
                // Both attempts failed; the message names the file and false is returned.
                strErrMsg = strPath + "のオープンに失敗しました。";
            }
            return false;
        }
        #endregion
    }
}
