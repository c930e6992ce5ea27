/*
 * Loads the XML settings file, builds the paths of related folders and workbooks from a directory
 * and a document file name, and reads or opens workbooks through Excel COM interop. Every path
 * getter follows one pattern: Common.TryCombine returning -1 or 0 becomes an error message, and
 * any other value is success. Reading goes ImportExcel → ImportALLSheets → ImportExcelAllBooks.
 * That chain starts one hidden Excel instance, opens each book through OpenWorkbook (empty
 * password first, then the protection password), and copies each non-empty sheet's values into
 * 1-based object arrays. Every COM object is released in finally blocks, so Excel is quit even on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using AttributeInfoViewer.Data;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace AttributeInfoViewer
{
    /// <summary>
    /// ファイル入出力：設定ファイルの読み込み、ファイルパスの取得、Excelファイルの読み込み・オープンの共通処理
    /// （AutoCAD版（AttributeInfoManagementのExcelIO・XmlIO）と同じ処理）
    /// </summary>
    internal partial class FileIO
    {
        #region 定数
        /// <summary>Excel入出力で使用する定数</summary>
        private static class Define
        {
            /// <summary>シート名を付けない（既定の名前のままにする）シートのタイプ</summary>
            public static SHEET_TYPE[] Sheets_NoNameSet { get; } = { SHEET_TYPE.Ctrl, SHEET_TYPE.Alias };

            /// <summary>Excel出力時の行見出しの背景色</summary>
            public static Color RowHeaderColor { get; } = Color.FromArgb(217, 217, 217);

            /// <summary>Excel出力時の列見出しの背景色1</summary>
            public static Color ColHeaderColor1 { get; } = Color.FromArgb(255, 255, 204);

            /// <summary>Excel出力時の列見出しの背景色2</summary>
            public static Color ColHeaderColor2 { get; } = Color.FromArgb(255, 255, 0);

            /// <summary>保護したExcelファイルのパスワード（ExportExcelFilesで保存に使うもの）</summary>
            public const string strPass = "<WORKBOOK_PASSWORD>";

            /// <summary>設定ファイル名（DLLと同じフォルダー。AutoCAD版と共用のため変更しない）</summary>
            public const string strXmlFileName = "属性管理情報.xml";

            /// <summary>エイリアスリストファイル名</summary>
            public const string strAliasFileName = "エイリアスリスト.xlsx";

            /// <summary>リンク設定情報ファイル名</summary>
            public const string strLnkInfoFileName = "リンク設定情報.xlsx";
        }
        #endregion

        #region 設定ファイル
        /// <summary>
        /// 属性管理情報.xmlを読み込んで値を取得します
        /// </summary>
        public static bool ReadXml(out XmlData xmlData, out string strErrMsg)
        {
            strErrMsg = "";
            xmlData = null;
            // The settings file is looked up in the executable's folder.
            string strXmlPath = Common.GetFilePathInExeDir(Define.strXmlFileName);
            try
            {
                if (!File.Exists(strXmlPath))
                {
                    strErrMsg = strXmlPath + "の読み込みに失敗しました。";
                    return false;
                }
                // The file is read as UTF-8.
                using (StreamReader sr = new StreamReader(strXmlPath, Encoding.UTF8))
                {
                    xmlData = (XmlData)new XmlSerializer(typeof(XmlData)).Deserialize(sr);
                }
                if (xmlData == null)
                {
                    strErrMsg = strXmlPath + "の読み込みに失敗しました。";
                    return false;
                }
                // Validation decides the result. xmlData stays assigned even when CheckImputVal
                // fails.
                return xmlData.CheckImputVal(out strErrMsg);
            }
            catch
            {
                // Any exception, including a deserialization error, ends here. This message names
                // only the file, while the other messages use the full path.
                strErrMsg = Define.strXmlFileName + "の読み込みに失敗しました。";
                return false;
            }
        }
        #endregion

        #region ファイルパスを取得
        /// <summary>
        /// 関連ファイルフォルダーパスを取得します。
        /// </summary>
        public static bool GetRelFileFolderPath(string strCurDir, out string strRelFileFolderPath, out string strErrMsg)
        {
            strErrMsg = "";
            // The code treats -1 as failure to get an absolute path and 0 as a path over the
            // length limit. Any other return falls through to success, and the combined path is
            // returned in strRelFileFolderPath.
            switch (Common.TryCombine(strCurDir, "関連ファイル", out strRelFileFolderPath, true))
            {
                case -1:
                    strErrMsg = "関連ファイルフォルダーの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    // The out path still holds the combined value, so the message can show the
                    // over-long path.
                    strErrMsg = "関連ファイルフォルダーパス[" + strRelFileFolderPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 属性付与条件ファイルパスを取得
        /// </summary>
        public static bool GetAssignCondPath(string strCurDir, string strDocFileName, out string strAssignCondPath, out string strErrMsg)
        {
            strAssignCondPath = "";
            if (!GetRelFileFolderPath(strCurDir, out string strRelFileFolderPath, out strErrMsg))
            {
                // The text is appended to the folder error, so the user sees both the cause and
                // the file affected.
                strErrMsg += "属性付与条件ファイルパスの取得に失敗しました。";
                return false;
            }
            // The file name is built from the document name without its extension. For example,
            // "Plan.abc" gives "Plan_属性付与条件.xlsx" inside the 関連ファイル folder.
            switch (Common.TryCombine(strRelFileFolderPath, Path.GetFileNameWithoutExtension(strDocFileName) + "_属性付与条件.xlsx", out strAssignCondPath))
            {
                case -1:
                    strErrMsg = "属性付与条件ファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "属性付与条件ファイルパス[" + strAssignCondPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// エイリアスリストファイルパスを取得
        /// </summary>
        public static bool GetAliasPath(string strCurDir, out string strAliasPath, out string strErrMsg)
        {
            strAliasPath = "";
            if (!GetRelFileFolderPath(strCurDir, out string strRelFileFolderPath, out strErrMsg))
            {
                strErrMsg += "エイリアスリストファイルパスの取得に失敗しました。";
                return false;
            }
            switch (Common.TryCombine(strRelFileFolderPath, Define.strAliasFileName, out strAliasPath))
            {
                case -1:
                    strErrMsg = "エイリアスリストファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "エイリアスリストファイルパス[" + strAliasPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 再付与用データセットフォルダーパスを取得
        /// </summary>
        public static bool GetReasgDataFolderPath(string strDocDir, out string strReasgDataFolderPath, out string strErrMsg)
        {
            strErrMsg = "";
            // This folder is placed under the document's directory, not under the current
            // directory used by the other getters.
            switch (Common.TryCombine(strDocDir, "再付与用データセット", out strReasgDataFolderPath, true))
            {
                case -1:
                    strErrMsg = "再付与用データセットフォルダーの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "再付与用データセットフォルダーパス[" + strReasgDataFolderPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 確認ファイルフォルダーパス（図面ファイル名（拡張子なし）＋"確認ファイル"）を取得
        /// </summary>
        public static bool GetCheckDir(string strCurDir, string strDocFileName, out string strCheckDir, out string strErrMsg)
        {
            strErrMsg = "";
            // No separator is added, so "Plan.abc" gives the folder "Plan確認ファイル".
            switch (Common.TryCombine(strCurDir, Path.GetFileNameWithoutExtension(strDocFileName) + "確認ファイル", out strCheckDir, true))
            {
                case -1:
                    strErrMsg = "確認ファイルフォルダーの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "確認ファイルフォルダーパス[" + strCheckDir + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// グループの確認ファイルパス（確認ファイルフォルダー\図面ファイル名（拡張子なし）＋区切り文字＋グループ名.xlsx）を取得
        /// </summary>
        public static bool GetCheckPath(XmlData xmlData, string strCurDir, string strDocFileName, string strGrpName, out string strCheckPath, out string strErrMsg)
        {
            strCheckPath = "";
            // The folder error from GetCheckDir is passed through unchanged.
            if (!GetCheckDir(strCurDir, strDocFileName, out string strCheckDir, out strErrMsg)) return false;
            // The separator comes from the settings. For example, with delimiter "_", document
            // "Plan.abc" and group "G1", the result is "Plan_G1.xlsx" inside the check folder.
            switch (Common.TryCombine(strCheckDir, Path.GetFileNameWithoutExtension(strDocFileName) + xmlData.Delimiter.CheckFileName + strGrpName + ".xlsx", out strCheckPath))
            {
                case -1:
                    strErrMsg = "グループ[" + strGrpName + "]の確認ファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "確認ファイルパス[" + strCheckPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// グループのカラーインデックスフォルダーパス（図面ファイル名（拡張子なし）＋"カラーインデックス"\グループ名）を取得
        /// </summary>
        public static bool GetGrpClrIdxDir(string strCurDir, string strDocFileName, string strGrpName, out string strClrIdxDir, out string strErrMsg)
        {
            strErrMsg = "";
            // Three segments are combined in one call: the directory, the document-based folder,
            // and the group folder.
            switch (Common.TryCombine(new[] { strCurDir, Path.GetFileNameWithoutExtension(strDocFileName) + "カラーインデックス", strGrpName }, out strClrIdxDir, true))
            {
                case -1:
                    strErrMsg = "グループ[" + strGrpName + "]のカラーインデックスフォルダーの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "カラーインデックスフォルダーパス[" + strClrIdxDir + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// プロパティセットのカラーインデックスファイルパス（グループのカラーインデックスフォルダー\プロパティセット名＋区切り文字＋"カラーインデックス.xlsx"）を取得
        /// </summary>
        public static bool GetClrIdxPath(XmlData xmlData, string strCurDir, string strDocFileName, string strGrpName, string strProSetName, out string strClrIdxPath, out string strErrMsg)
        {
            strClrIdxPath = "";
            if (!GetGrpClrIdxDir(strCurDir, strDocFileName, strGrpName, out string strClrIdxDir, out strErrMsg)) return false;
            // The property set name, the separator from the settings, and a fixed suffix form the
            // file name inside the group folder.
            switch (Common.TryCombine(strClrIdxDir, strProSetName + xmlData.Delimiter.ClrIdx + "カラーインデックス.xlsx", out strClrIdxPath))
            {
                case -1:
                    strErrMsg = "プロパティセット[" + strProSetName + "]のカラーインデックスファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "カラーインデックスファイルパス[" + strClrIdxPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// リンク設定情報ファイルパスを取得
        /// </summary>
        public static bool GetLnkInfoPath(string strCurDir, out string strLnkInfoPath, out string strErrMsg)
        {
            strErrMsg = "";
            // This file sits directly in strCurDir, not in the 関連ファイル folder.
            switch (Common.TryCombine(strCurDir, Define.strLnkInfoFileName, out strLnkInfoPath))
            {
                case -1:
                    strErrMsg = "リンク設定情報ファイルの絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = "リンク設定情報ファイルパス[" + strLnkInfoPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }
        #endregion

        #region Excelのデータをインポートする関数
        /// <summary>
        /// Excelファイルの最初のシートの内容をインポート
        /// </summary>
        public static bool ImportExcel(string strPath, out object[,] objDatas, out string strErrMsg)
        {
            objDatas = null;
            if (!ImportALLSheets(strPath, out Dictionary<string, object[,]> dictSheetAndDatas, out strErrMsg)) return false;
            // This takes the dictionary's first entry. Sheets were added in workbook order with
            // empty ones skipped, and success guarantees at least one entry, so First does not
            // throw.
            objDatas = dictSheetAndDatas.First().Value;
            if (objDatas == null)
            {
                strErrMsg = strPath + "の読み込みに失敗しました。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// シートを全て取得する
        /// </summary>
        public static bool ImportALLSheets(string strPath, out Dictionary<string, object[,]> dictSheetAndDatas, out string strErrMsg)
        {
            dictSheetAndDatas = null;
            strErrMsg = "";
            // The bulk reader is called with a single path, so any error dictionary holds at most
            // that path's message.
            switch (ImportExcelAllBooks(new List<string>() { strPath }, out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas, out Dictionary<string, string> dictPathAndErrMsg))
            {
                // For -2 and 0, the failing path's message was added to dictPathAndErrMsg before
                // returning, and Last() picks it up.
                case -2:
                case 0:
                    strErrMsg = dictPathAndErrMsg.Last().Value;
                    return false;
                // For -1, a message naming the path replaces the generic entry stored under the
                // fixed key.
                case -1:
                    strErrMsg = strPath + "の読み込み時に、Excelアプリケーションの起動に失敗しました。";
                    return false;
                default:
                    // The inner sheet dictionary is copied into a new dictionary before it is
                    // returned.
                    dictSheetAndDatas = new Dictionary<string, object[,]>(dictPathAndDatas.First().Value);
                    return true;
            }
        }

        /// <summary>
        /// Excelファイルから全シート（値のあるシート）の内容をインポート
        /// </summary>
        /// <returns>1：成功、0：失敗あり、-1：Excelアプリケーションの起動に失敗、-2：内部エラー</returns>
        public static int ImportExcelAllBooks(List<string> strPaths, out Dictionary<string, Dictionary<string, object[,]>> dictPathAndDatas, out Dictionary<string, string> dictPathAndErrMsg, FormProgress formPrg = null)
        {
            dictPathAndDatas = new Dictionary<string, Dictionary<string, object[,]>>();
            dictPathAndErrMsg = new Dictionary<string, string>();

            Application excelApp = null;
            Workbooks workbooks = null;
            Workbook workbook = null;
            Sheets sheets = null;
            try
            {
                excelApp = Common.CreateExcelObj();
                // The instance is kept hidden with alerts off, so no Excel dialog blocks the loop.
                excelApp.Visible = false;
                excelApp.DisplayAlerts = false;
                workbooks = excelApp.Workbooks;
                foreach (string strPath in strPaths)
                {
                    if (formPrg != null)
                    {
                        formPrg.PrgAction = strPath + "を読み込んでいます。";
                    }
                    // Only paths already read successfully are checked here, so a repeated good
                    // path is read once.
                    if (dictPathAndDatas.ContainsKey(strPath))
                        continue;
                    // Both references are reset so that the finally block never closes the
                    // previous book a second time.
                    workbook = null;
                    sheets = null;
                    try
                    {
                        if (!File.Exists(strPath))
                        {
                            dictPathAndErrMsg.Add(strPath, strPath + "が存在しません。");
                            continue;
                        }
                        if (!Common.IsExcel(strPath))
                        {
                            dictPathAndErrMsg.Add(strPath, strPath + "はExcelファイルではありません。");
                            continue;
                        }
                        // Books are opened read-only and not as protected files, so the
                        // save-with-password output is ignored.
                        if (!OpenWorkbook(workbooks, strPath, true, false, out workbook, out _, out string strErrMsg_OpenWorkbook))
                        {
                            dictPathAndErrMsg.Add(strPath, strErrMsg_OpenWorkbook);
                            continue;
                        }
                        sheets = workbook.Worksheets;
                        Dictionary<string, object[,]> dictSheetAndDatas = new Dictionary<string, object[,]>();
                        // COM collections start at 1.
                        for (int i = 1; i <= sheets.Count; i++)
                        {
                            Worksheet sheet = null;
                            Range usedRange = null;
                            Range cells = null;
                            Range lastCell = null;
                            Range usedLastCell = null;
                            try
                            {
                                sheet = sheets[i];
                                usedRange = sheet.UsedRange;
                                // 値の無いシートは読まない
                                if (!SearchTextCell("*", usedRange, XlSearchDirection.xlPrevious, out (int row, int col) lastRowAndCol)) continue;
                                cells = sheet.Cells;
                                lastCell = cells[lastRowAndCol.row, lastRowAndCol.col];
                                // The range starts at A1, so array index [r,c] matches sheet row r
                                // and column c. For example, a last row of 10 and a last column of
                                // 3 give A1:C10, a 10×3 array starting at [1,1].
                                usedLastCell = sheet.Range["A1", lastCell];
                                object[,] objBuffer = null;
                                // A single-cell Value is a scalar, not an array. It is wrapped in
                                // a 1×1 array with lower bounds of 1, so callers always get the
                                // same shape.
                                if (usedLastCell.Cells.Count < 2)
                                {
                                    objBuffer = Make2DArray(1, 1, 1, 1);
                                    objBuffer[1, 1] = usedLastCell.Value;
                                }
                                else
                                {
                                    objBuffer = (object[,])usedLastCell.Value;
                                }
                                // Entries are keyed by sheet name.
                                dictSheetAndDatas.Add(sheet.Name, objBuffer);
                            }
                            finally
                            {
                                // Ranges are released before their sheet, in the reverse order of
                                // how they were obtained.
                                Common.ReleaseObject(usedLastCell);
                                Common.ReleaseObject(lastCell);
                                Common.ReleaseObject(cells);
                                Common.ReleaseObject(usedRange);
                                Common.ReleaseObject(sheet);
                            }
                        }
                        // A book with no non-empty sheets counts as a failure for that path.
                        if (dictSheetAndDatas.Count == 0)
                        {
                            dictPathAndErrMsg.Add(strPath, strPath + "の全シートの読み込みに失敗しました。");
                            continue;
                        }
                        dictPathAndDatas.Add(strPath, dictSheetAndDatas);
                    }
                    catch
                    {
                        // Any exception while reading one book stops the whole loop with -2. Books
                        // already read stay in dictPathAndDatas.
                        dictPathAndErrMsg.Add(strPath, strPath + "の読み込み中にエラーが発生しました。");
                        return -2;
                    }
                    finally
                    {
                        // This runs on continue and return as well, so each book is closed and
                        // released before the next path is read.
                        Common.ReleaseObject(sheets);
                        sheets = null;
                        if (workbook != null)
                        {
                            workbook.Close();
                            Common.ReleaseObject(workbook);
                            workbook = null;
                        }
                    }
                }
            }
            catch
            {
                // Any exception outside the per-book try lands here, including failure to create
                // Excel. The message is stored under a fixed key, not under a path.
                dictPathAndErrMsg.Add("strErrMsg_ExcelAppStart", "Excelアプリケーションの起動に失敗しました。");
                return -1;
            }
            finally
            {
                // Alerts are restored and Excel is quit before the last reference is released, so
                // no hidden instance is left running.
                Common.ReleaseObject(workbooks);
                if (excelApp != null)
                {
                    excelApp.DisplayAlerts = true;
                    excelApp.Quit();
                    Common.ReleaseObject(excelApp);
                }
            }
            // The result is 0 if any path failed, even when others succeeded; the successful
            // results are still returned.
            if (dictPathAndErrMsg.Count > 0) return 0;
            return 1;
        }

        /// <summary>
        /// object型の2次元配列を作成（インデックスの下限値を指定できる）
        /// </summary>
        public static object[,] Make2DArray(int n1DLower, int n2DLower, int n1DLength, int n2DLength)
        {
            // Array.CreateInstance lets the lower bounds be chosen. Make2DArray(1,1,1,1) gives a
            // single element at [1,1], matching the 1-based arrays Excel returns for multi-cell
            // ranges.
            return (object[,])Array.CreateInstance(typeof(object), new[] { n1DLength, n2DLength }, new[] { n1DLower, n2DLower });
        }

        /// <summary>
        /// 指定範囲でテキストが入力されているセルを検索（行方向の検索の行、列方向の検索の列）
        /// </summary>
        /// <returns>true：見つかった</returns>
        private static bool SearchTextCell(string strText, Range range, XlSearchDirection xlSearchDir, out (int row, int col) tCell)
        {
            tCell = (0, 0);
            Range rRow = null;
            Range rCol = null;
            try
            {
                // Searching formulas with whole-cell matching, backwards by rows, returns the last
                // row that has any content.
                rRow = range.Find(strText, Type.Missing, XlFindLookIn.xlFormulas, XlLookAt.xlWhole, XlSearchOrder.xlByRows, xlSearchDir, Type.Missing, Type.Missing, Type.Missing);
                // The same search by columns returns the last column that has any content.
                rCol = range.Find(strText, Type.Missing, XlFindLookIn.xlFormulas, XlLookAt.xlWhole, XlSearchOrder.xlByColumns, xlSearchDir, Type.Missing, Type.Missing, Type.Missing);
                if (rRow == null || rCol == null) return false;
                // The row comes from one search and the column from the other.
                tCell = (rRow.Row, rCol.Column);
            }
            finally
            {
                Common.ReleaseObject(rCol);
                Common.ReleaseObject(rRow);
            }
            return true;
        }

        /// <summary>
        /// Excelファイルをブックで開く（空のパスワード、だめなら保護用のパスワードで）
        /// </summary>
        /// <param name="bSaveAsWithPass">保護するファイルがパスワード無しで開けた（パスワード付きで保存し直す）かどうか</param>
        private static bool OpenWorkbook(Workbooks workbooks, string strPath, bool bOpenReadOnly, bool bIsProtectedFile, out Workbook workbook, out bool bSaveAsWithPass, out string strErrMsg)
        {
            strErrMsg = "";
            workbook = null;
            bSaveAsWithPass = false;
            // The value is boxed so it can be passed as the COM object parameter.
            object objReadOnly = bOpenReadOnly;
            // The empty password is tried first, then the protection password. Any exception moves
            // on to the next attempt.
            foreach (string strPass in new[] { "", Define.strPass })
            {
                try
                {
                    workbook = workbooks.Open(strPath, Type.Missing, objReadOnly, Type.Missing, strPass, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    // bSaveAsWithPass is true only when the caller marks the file as protected and
                    // it opened without a password.
                    bSaveAsWithPass = bIsProtectedFile && strPass == "";
                    return true;
                }
                catch
                {
                }
            }
            strErrMsg = strPath + "のオープンに失敗しました。";
            return false;
        }

        /// <summary>
        /// Excelファイルを表示して指定シートを開く（Excelは終了しない）
        /// </summary>
        /// <returns>1：開いた、0：失敗、-1：ファイルかシートが無い</returns>
        public static int OpenExcelSheet(string strPath, string strSheetName, bool bOpenReadOnly, out string strErrMsg)
        {
            strErrMsg = "";
            if (!File.Exists(strPath))
            {
                strErrMsg = strPath + "が見つかりません。";
                // -1 is used both for a missing file and, further down, for a missing sheet.
                return -1;
            }
            Application oXL = null;
            Workbooks oWBs = null;
            Workbook oWB = null;
            Sheets oWSS = null;
            Worksheet oWS = null;
            int nRet = 0;
            try
            {
                oXL = Common.CreateExcelObj();
                oWBs = oXL.Workbooks;
                // A return here still runs the finally block with nRet at 0, which closes the book
                // and quits Excel.
                if (!OpenWorkbook(oWBs, strPath, bOpenReadOnly, false, out oWB, out _, out strErrMsg)) return 0;
                oWSS = oWB.Worksheets;
                // The loop stops at the first sheet whose name matches exactly. Sheets that do not
                // match are released at once.
                for (int i = 1; i <= oWSS.Count && oWS == null; i++)
                {
                    Worksheet ws = oWSS[i];
                    if (ws.Name == strSheetName) oWS = ws;
                    else Common.ReleaseObject(ws);
                }
                if (oWS == null)
                {
                    strErrMsg = strPath + "にシート[" + strSheetName + "]が存在しません。";
                    nRet = -1;
                    return nRet;
                }
                oWS.Activate();
                // Excel is made visible only after the sheet is activated.
                oXL.Visible = true;
                nRet = 1;
                return nRet;
            }
            catch
            {
                strErrMsg = strPath + "のオープン中にエラーが発生しました。";
                return 0;
            }
            finally
            {
                // On success, only the COM references are released. The book and Excel stay open
                // for the user.
                Common.ReleaseObject(oWS);
                Common.ReleaseObject(oWSS);
                // 開けなかった場合だけブックを閉じてExcelを終了する
                if (nRet < 1)
                {
                    if (oWB != null) oWB.Close();
                    if (oXL != null) oXL.Quit();
                }
                Common.ReleaseObject(oWB);
                Common.ReleaseObject(oWBs);
                Common.ReleaseObject(oXL);
            }
        }
        #endregion

        #region Excelファイルの書き込みのための関数
        /// <summary>
        /// ファイルの存在を確認。存在する場合は読み取り専用の属性を解除。
        /// </summary>
        private static void CheckExportFile(string strPath, out bool bExists, out bool bWasReadOnly)
        {
            bExists = File.Exists(strPath);
            // The value Common.RemoveReadOnly returns is kept in bWasReadOnly, and SetReadOnlyFile
            // later passes it to Common.SetReadOnly.
            bWasReadOnly = Common.RemoveReadOnly(strPath);
        }

        /// <summary>
        /// 読み取り専用の属性を設定
        /// </summary>
        private static void SetReadOnlyFile(string strPath, bool bWasReadOnly)
        {
            Common.SetReadOnly(strPath, bWasReadOnly);
        }

        /// <summary>
        /// 指定されたパスのファイルを開けるかどうかチェック（他で開かれていないか）
        /// </summary>
        public static bool CheckFileOpen(string strPath, out string strErrMsg)
        {
            strErrMsg = "";
            // A path that does not exist counts as openable and returns true.
            if (File.Exists(strPath))
            {
                try
                {
                    // The file is opened for writing and closed at once. Any failure, such as the
                    // file being held open by Excel, a read-only attribute or missing permission,
                    // gives the "please close" message.
                    using (File.OpenWrite(strPath)) { }
                }
                catch
                {
                    strErrMsg = strPath + "を閉じてください。";
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
