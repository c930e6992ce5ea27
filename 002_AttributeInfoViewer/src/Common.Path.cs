/*
 * Checks and builds Windows-style paths, file and folder names and Excel sheet names, and performs
 * small file operations. Failures are reported as bool or int codes with a Japanese message
 * through out parameters, not as exceptions. Backslashes are converted to the running platform's
 * separator before any System.IO call, so stored paths also work where the separator is "/".
 * TryCombine and GetFullPath resolve a value against a base folder under MAX_PATH-derived limits,
 * and GetRelPath produces the reverse relative form. OpenPath ties these together: it validates
 * the characters, resolves the path, checks that the target exists and then passes it to
 * StartShell.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AttributeInfoViewer.Data;

namespace AttributeInfoViewer
{
    /// <summary>
    /// 共通処理クラス（パス・ファイル名・シート名のチェックとファイル操作）。
    /// パスの規則はWindowsのもの（どちらの区切り文字も区切りとして扱う）。
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// パスの文字数の制限値
        /// </summary>
        private static class PathDefine
        {
            /// <summary>ファイルパスの最大文字数(MAX_PATH - 1)</summary>
            public const int nMaxFilePath = 259;
            /// <summary>フォルダーパスの最大文字数(MAX_PATH - 12)</summary>
            public const int nMaxDirPath = 247;
            /// <summary>Excelで開けるファイルパスの最大文字数</summary>
            public const int nMaxExcelPath = 218;
            /// <summary>Excelシート名の最大文字数</summary>
            public const int nMaxSheetName = 31;
            /// <summary>パスに使用できない文字（区切り文字と「:」は別に扱う）</summary>
            public static readonly char[] InvalidPathChars = "<>\"|?*".Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();
            /// <summary>ファイル・フォルダー名に使用できない文字</summary>
            public static readonly char[] InvalidFileNameChars = InvalidPathChars.Concat(new[] { '\\', '/', ':' }).ToArray();
            /// <summary>シート名に使用できない文字</summary>
            public static readonly char[] InvalidSheetChars = { '\\', '/', '?', '*', '[', ']', ':' };
            /// <summary>ファイル・フォルダー名に使用できない名前</summary>
            public static readonly string[] ReservedFileNames = new[] { "CON", "PRN", "AUX", "NUL" }
                .Concat(Enumerable.Range(1, 9).SelectMany(i => new[] { "COM" + i, "LPT" + i })).ToArray();
            /// <summary>
            /// GetRelPath uses these to split and trim paths, and CheckPathChar uses them to find
            /// the file-name part.
            /// </summary>
            public static readonly char[] Separators = { '\\', '/' };
        }

        #region パスの作成
        /// <summary>
        /// パスを結合して絶対パスにする
        /// </summary>
        /// <param name="bIsDir">フォルダーパスかどうか（文字数の制限値が変わる）</param>
        /// <returns>-1：絶対パスの取得に失敗、0：文字数が制限値を超えている、1：成功</returns>
        public static int TryCombine(string strPath1, string strPath2, out string strPath, bool bIsDir = false)
        {
            // Convenience overload for exactly two parts; the result codes and length limits are
            // those of the array overload.
            return TryCombine(new[] { strPath1, strPath2 }, out strPath, bIsDir);
        }

        /// <summary>
        /// パスを結合して絶対パスにする
        /// </summary>
        /// <returns>-1：絶対パスの取得に失敗、0：文字数が制限値を超えている、1：成功</returns>
        public static int TryCombine(string[] strPaths, out string strPath, bool bIsDir = false)
        {
            strPath = "";
            try
            {
                // Each part has its separators converted before combining. Path.Combine lets a
                // later rooted part replace earlier ones, so an absolute strPath2 ignores
                // strPath1. GetFullPath resolves "." and ".." segments. Any exception here, such
                // as one from a null part or invalid characters, maps to -1.
                strPath = Path.GetFullPath(Path.Combine(strPaths.Select(ToLocalSeparator).ToArray()));
            }
            catch
            {
                return -1;
            }
            // The limit is checked on the final absolute path. A 250-character path returns 1 as a
            // file (limit 259) but 0 as a folder (limit 247).
            return strPath.Length > (bIsDir ? PathDefine.nMaxDirPath : PathDefine.nMaxFilePath) ? 0 : 1;
        }

        /// <summary>
        /// 基準フォルダーからの相対パス（または絶対パス）を絶対パスにする
        /// </summary>
        public static bool GetFullPath(string strCurDir, string strRelPath, out string strFullPath, out string strErrMsg)
        {
            strErrMsg = "";
            // bIsDir is not passed, so the 259-character file limit applies even when the value
            // names a folder.
            switch (TryCombine(strCurDir, strRelPath, out strFullPath))
            {
                case -1:
                    strErrMsg = "パス[" + strRelPath + "]の絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    // For code 0, strFullPath was already filled in before the length check, so
                    // the message shows the resolved path rather than the input.
                    strErrMsg = "パス[" + strFullPath + "]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// ファイル strFromPath のフォルダーから strToPath への相対パスを返す。ドライブが違えば絶対パス
        /// </summary>
        public static string GetRelPath(string strFromPath, string strToPath)
        {
            // Segments are compared case-insensitively only where the separator is a backslash
            // (Windows).
            StringComparison cmp = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // The starting point is the folder that contains strFromPath. Trailing separators are
            // trimmed so that Split does not produce an empty last segment.
            string[] strFrom = Path.GetFullPath(ToLocalSeparator(GetDir(strFromPath))).TrimEnd(PathDefine.Separators).Split(PathDefine.Separators);
            string strTo = Path.GetFullPath(ToLocalSeparator(strToPath));
            string[] strTos = strTo.Split(PathDefine.Separators);
            int n = 0;
            while (n < strFrom.Length && n < strTos.Length - 1 && string.Equals(strFrom[n], strTos[n], cmp)) n++;
            // No shared first segment, as with drive letters "C:" and "D:", gives the absolute
            // target path.
            if (n == 0) return strTo;
            // Example: from "C:\a\b\x.xlsx" (segments C:, a, b) to "C:\a\c\y.txt" (C:, a, c,
            // y.txt), n = 2. One ".." is added and the result is "..\c\y.txt" on Windows.
            return string.Join(Path.DirectorySeparatorChar.ToString(), Enumerable.Repeat("..", strFrom.Length - n).Concat(strTos.Skip(n)));
        }

        /// <summary>
        /// ファイルのフォルダーパスを返す。取得できなければ空
        /// </summary>
        public static string GetDir(string strPath)
        {
            // The message is discarded, so callers see an empty string on failure.
            GetDir(strPath, out string strDir, out _);
            return strDir;
        }

        /// <summary>
        /// ファイルのフォルダーパスを取得する
        /// </summary>
        public static bool GetDir(string strPath, out string strDir, out string strErrMsg)
        {
            strDir = "";
            strErrMsg = "";
            try
            {
                // A root path such as "C:\" makes GetDirectoryName return null, and a bare file
                // name gives an empty string. Both, like an exception, end in the failure branch.
                strDir = Path.GetDirectoryName(ToLocalSeparator(strPath)) ?? "";
            }
            catch
            {
                strDir = "";
            }
            if (strDir.Length < 1)
            {
                strErrMsg = "パス[" + strPath + "]のフォルダーパスの取得に失敗しました。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// プラグインのDLLと同じフォルダーのファイルパス（シャドウコピーされていても元のフォルダー）
        /// </summary>
        public static string GetFilePathInExeDir(string strFileName)
        {
            // Going through Uri.LocalPath turns the file URL into a local path and unescapes
            // characters such as spaces.
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(Common).Assembly.EscapedCodeBase).LocalPath), strFileName);
        }

        /// <summary>
        /// Windowsの区切り文字「\」をこの環境の区切り文字にする
        /// </summary>
        private static string ToLocalSeparator(string strPath)
        {
            // A null path stays null, and on Windows the replace changes nothing.
            return strPath?.Replace('\\', Path.DirectorySeparatorChar);
        }
        #endregion

        #region パス・名前のチェック
        /// <summary>
        /// パスに使用できない文字がないかチェック
        /// </summary>
        /// <param name="bAllowEmpty">空を許すかどうか</param>
        /// <param name="bIsFilePath">ファイルパスかどうか（ファイル名もチェックする）</param>
        public static bool CheckPathChar(string strPath, out string strErrMsg, bool bAllowEmpty = false, bool bIsFilePath = false)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(strPath))
            {
                if (bAllowEmpty) return true;
                strErrMsg = "パスが空欄です。";
                return false;
            }
            int nColon = strPath.LastIndexOf(':');
            // Control characters 0–31 and <>"|?* are rejected anywhere. A colon is allowed only as
            // a drive colon at index 1 after a letter. "C:\a" passes, but "a:b" and "C:\a:b" fail,
            // because LastIndexOf finds the later colon.
            if (strPath.IndexOfAny(PathDefine.InvalidPathChars) > -1 || (nColon > -1 && !(nColon == 1 && char.IsLetter(strPath[0]))))
            {
                strErrMsg = "パス[" + strPath + "]にパスに使用できない文字が含まれています。";
                return false;
            }
            // The file name is the text after the last separator of either kind, or the whole
            // string if there is none. A path ending in a separator gives an empty name, which is
            // rejected as blank.
            if (bIsFilePath && !CheckFileNameChar(strPath.Substring(strPath.LastIndexOfAny(PathDefine.Separators) + 1), out strErrMsg))
            {
                // The prefix turns the message fragment from CheckFileNameChar into a full
                // sentence.
                strErrMsg = "ファイル名" + strErrMsg;
                return false;
            }
            return true;
        }

        /// <summary>
        /// ファイル・フォルダー名に使用できない文字・名前でないかチェック
        /// </summary>
        /// <param name="bAllowEmpty">空を許すかどうか</param>
        /// <param name="bAllowTrailingDot">末尾のピリオド・スペースを許すかどうか</param>
        /// <param name="strErrMsg">エラーメッセージ（対象の名前の呼び名に続ける形）</param>
        public static bool CheckFileNameChar(string strName, out string strErrMsg, bool bAllowEmpty = false, bool bAllowTrailingDot = false)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(strName))
            {
                if (bAllowEmpty) return true;
                strErrMsg = "が空欄です。";
                return false;
            }
            if (strName.IndexOfAny(PathDefine.InvalidFileNameChars) > -1)
            {
                strErrMsg = "[" + strName + "]にファイル・フォルダー名に使用できない文字が含まれています。";
                return false;
            }
            // Names ending in a dot or space are rejected unless bAllowTrailingDot is set.
            if (!bAllowTrailingDot && (strName.EndsWith(".") || strName.EndsWith(" ")))
            {
                strErrMsg = "[" + strName + "]の末尾にピリオド・スペースは使用できません。";
                return false;
            }
            // The device-name check uses only the text before the first dot, with trailing spaces
            // removed, and ignores case. "con.txt" and "COM1 .log" match, but "CONSOLE" does not.
            if (PathDefine.ReservedFileNames.Contains(strName.Split('.')[0].TrimEnd(), StringComparer.OrdinalIgnoreCase))
            {
                strErrMsg = "[" + strName + "]はファイル・フォルダー名に使用できません。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Excelのシート名に使用できるかチェック
        /// </summary>
        /// <returns>1：使用可、0：予約された名前(History)、-1：空か文字数超過、-2：使用できない文字を含む</returns>
        public static int CheckSheetName(string strSheetName, out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(strSheetName))
            {
                strErrMsg = "が空欄です。";
                return -1;
            }
            // Characters are checked before length, so a 40-character name containing "*" returns
            // -2, not -1. An apostrophe is banned only as the first or last character.
            if (strSheetName.IndexOfAny(PathDefine.InvalidSheetChars) > -1 || strSheetName.StartsWith("'") || strSheetName.EndsWith("'"))
            {
                strErrMsg = "[" + strSheetName + "]にExcelシート名に使用できない文字が含まれています。";
                return -2;
            }
            if (strSheetName.Length > PathDefine.nMaxSheetName)
            {
                strErrMsg = "[" + strSheetName + "]の文字数がExcelシート名の制限値(" + PathDefine.nMaxSheetName + "文字)を超えています。";
                return -1;
            }
            // "History" is rejected in any letter case and is the only case that returns 0.
            if (string.Equals(strSheetName, "History", StringComparison.OrdinalIgnoreCase))
            {
                strErrMsg = "[" + strSheetName + "]はExcelシート名に使用できません。";
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// フォルダーパスの文字数チェック
        /// </summary>
        public static bool CheckDirLength(string strDir, out string strErrMsg)
        {
            strErrMsg = "";
            // A null folder path is reported the same way as one that is too long.
            if (strDir == null || strDir.Length > PathDefine.nMaxDirPath)
            {
                strErrMsg = "フォルダーパス[" + strDir + "]の文字数が制限値(" + PathDefine.nMaxDirPath + "文字)を超えています。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Excelで開けるファイルパスの文字数かチェック
        /// </summary>
        public static bool CheckExcelPathLength(string strPath, out string strErrMsg)
        {
            strErrMsg = "";
            // A null path is treated as too long. The 218 limit is stricter than the general 259
            // file limit.
            if (strPath == null || strPath.Length > PathDefine.nMaxExcelPath)
            {
                strErrMsg = "ファイルパス[" + strPath + "]の文字数がExcelで開ける制限値(" + PathDefine.nMaxExcelPath + "文字)を超えています。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Excelファイル(.xlsx)か
        /// </summary>
        public static bool IsExcel(string strPath)
        {
            return string.Equals(Path.GetExtension(strPath), ".xlsx", StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region ファイル操作
        /// <summary>
        /// フォルダーを作成する（既にあれば何もしない）
        /// </summary>
        public static bool CreateFolder(string strDir, out string strErrMsg)
        {
            strErrMsg = "";
            try
            {
                // Intermediate folders are created as needed, and an existing folder counts as
                // success.
                Directory.CreateDirectory(strDir);
                return true;
            }
            catch
            {
                strErrMsg = "フォルダー[" + strDir + "]の作成に失敗しました。";
                return false;
            }
        }

        /// <summary>
        /// ファイルがあれば（読み取り専用でも）削除する
        /// </summary>
        public static void DeleteFile(string strPath)
        {
            try
            {
                // All errors are swallowed, so a locked or protected file remains without any
                // notice.
                if (!File.Exists(strPath)) return;
                RemoveReadOnly(strPath);
                File.Delete(strPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 読み取り専用を解除する
        /// </summary>
        /// <returns>読み取り専用だったかどうか</returns>
        public static bool RemoveReadOnly(string strPath)
        {
            FileInfo fileInfo = new FileInfo(strPath);
            // A missing file returns false, the same as a file that was not read-only.
            if (!fileInfo.Exists || !fileInfo.IsReadOnly) return false;
            fileInfo.IsReadOnly = false;
            return true;
        }

        /// <summary>
        /// 読み取り専用にする（bReadOnlyがtrueの場合のみ）
        /// </summary>
        public static void SetReadOnly(string strPath, bool bReadOnly)
        {
            // false never clears the attribute. Passing the return value of RemoveReadOnly
            // restores the file's earlier state.
            if (bReadOnly && File.Exists(strPath)) new FileInfo(strPath).IsReadOnly = true;
        }

        /// <summary>
        /// フォルダーとその中の全ファイル・フォルダーの読み取り専用を解除する
        /// </summary>
        /// <returns>1：成功、0：解除に失敗、-1：開かれているファイルがある</returns>
        public static int RemoveReadonlyAttr(DirectoryInfo dirInfo)
        {
            try
            {
                foreach (FileInfo fileInfo in dirInfo.GetFiles("*", SearchOption.AllDirectories))
                {
                    // Read-only is cleared before the open test, because an exclusive read-write
                    // open of a read-only file would fail.
                    fileInfo.IsReadOnly = false;
                    try
                    {
                        // An exclusive open (FileShare.None) fails with IOException while another
                        // process holds the file. The method returns -1 at the first such file,
                        // and files already processed stay writable.
                        using (fileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                    }
                    catch (IOException)
                    {
                        return -1;
                    }
                }
                // Folders, including dirInfo itself through Append, are changed only after every
                // file has passed the open test. Other exceptions, such as access denied, reach
                // the outer catch and return 0.
                foreach (DirectoryInfo info in dirInfo.GetDirectories("*", SearchOption.AllDirectories).Append(dirInfo))
                {
                    info.Attributes &= ~FileAttributes.ReadOnly;
                }
            }
            catch
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// セルの値を開く。外部参照はファイルかURL、フォルダーはフォルダー。パスは基準フォルダーからの相対パスでもよい
        /// </summary>
        /// <returns>false：開けない（strErrMsgに理由）。開く対象でないデータタイプはtrue</returns>
        public static bool OpenPath(string strCurDir, string strValue, TplData.DATA_TYPE dataType, out string strErrMsg)
        {
            strErrMsg = "";
            // Values of other data types are not opened, and this counts as success.
            if (dataType != TplData.DATA_TYPE.ExternalRef && dataType != TplData.DATA_TYPE.Folder) return true;

            string strTarget = strValue;
            // Only ExternalRef values that IsURL accepts skip the path checks; a Folder value is
            // always checked as a path.
            if (!(dataType == TplData.DATA_TYPE.ExternalRef && IsURL(strValue)))
            {
                // Relative values are resolved against strCurDir, while absolute ones replace it
                // inside Path.Combine.
                if (!CheckPathChar(strValue, out strErrMsg) || !GetFullPath(strCurDir, strValue, out strTarget, out strErrMsg)) return false;
                if (dataType == TplData.DATA_TYPE.Folder ? !Directory.Exists(strTarget) : !File.Exists(strTarget))
                {
                    strErrMsg = "[" + strTarget + "]が存在しません。";
                    return false;
                }
            }
            try
            {
                // Any launch failure, such as having no associated application, becomes the
                // message below.
                StartShell(strTarget);
            }
            catch
            {
                strErrMsg = "[" + strTarget + "]を開けませんでした。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// ファイル・フォルダー・URLを関連付けられたアプリケーションで開く（MonoはLinuxでシェル実行ができないため、xdg-openに渡す）
        /// </summary>
        public static void StartShell(string strTarget)
        {
            // The target is wrapped in double quotes so that a path containing spaces reaches
            // xdg-open as one argument. The started process is not kept or waited for.
            Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                ? new ProcessStartInfo("xdg-open", "\"" + strTarget + "\"")
                : new ProcessStartInfo(strTarget) { UseShellExecute = true });
        }
        #endregion
    }
}
