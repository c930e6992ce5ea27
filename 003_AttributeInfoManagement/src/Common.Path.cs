/*
 * Windows-style path helpers. They build absolute paths from a folder and a name, compute relative
 * paths, compare folders and test whether one folder lies inside another. They also check path and
 * file-name characters, reserved names and length limits, create folders and delete files without
 * failing. Inputs may use either "\" or "/": ToLocalSeparator converts them first, and comparisons
 * go through NormalizeDir or SplitPath and ignore case. Most checks return a bool with a message
 * out parameter. TryCombine instead returns a three-way code, which GetFullPath turns into
 * messages. The control-file checks combine IsSameDir and IsInDir with
 * ExcelIO.GetReasgDataFolderPath.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 共通処理クラス（パス・ファイル名のチェックとファイル操作）。
    /// パスの規則はWindowsのもの（「\」「/」のどちらも区切り文字として扱い、大文字小文字を区別しない）
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// パスの規則
        /// </summary>
        private static class PathDefine
        {
            /// <summary>パスの最大文字数(MAX_PATH)。これ以上は使用できない</summary>
            public const int nMaxPath = 260;
            /// <summary>フォルダーパスの最大文字数(MAX_PATH - 12 - 1)</summary>
            public const int nMaxDirPath = 247;
            /// <summary>Excelで開けるファイルパスの最大文字数</summary>
            public const int nMaxExcelPath = 218;
            /// <summary>区切り文字</summary>
            public static readonly char[] Separators = { '\\', '/' };
            /// <summary>パスに使用できない文字（区切り文字と、ドライブ指定以外の「:」は別に扱う）</summary>
            public static readonly char[] InvalidPathChars = "\"<>|*?".Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();
            /// <summary>ファイル・フォルダー名に使用できない文字</summary>
            public static readonly char[] InvalidFileNameChars = InvalidPathChars.Concat(new[] { '\\', '/', ':' }).ToArray();
            /// <summary>ファイル・フォルダー名に使用できない名前（拡張子があっても不可）</summary>
            public static readonly string[] ReservedNames = new[] { "CON", "PRN", "AUX", "NUL" }
                .Concat(Enumerable.Range(1, 9).SelectMany(i => new[] { "COM" + i, "LPT" + i })).ToArray();
            /// <summary>OneDriveで使用できない名前</summary>
            public static readonly string[] OneDriveInvalidNames = { ".lock", "desktop.ini" };
        }

        #region パスの作成
        /// <summary>
        /// フォルダーパスとファイル・フォルダー名を結合して絶対パスにする
        /// </summary>
        /// <param name="strDir">フォルダーパス</param>
        /// <param name="strName">ファイル・フォルダー名（相対パスも可）</param>
        /// <param name="strPath">結合したパス（文字数超過の場合も設定する）</param>
        /// <param name="bAllowRootedName">strNameに絶対パスを許すか（falseの場合、絶対パスは失敗にする）</param>
        /// <returns>-1：絶対パスの取得に失敗、0：文字数が制限値を超えている、1：成功</returns>
        public static int TryCombine(string strDir, string strName, out string strPath, bool bAllowRootedName = true)
        {
            strPath = "";
            try
            {
                // When rooted names are not allowed, a name such as "C:\x" or "\x" is rejected
                // here, because Path.Combine would otherwise drop strDir and keep only the name.
                if (!bAllowRootedName && Path.IsPathRooted(ToLocalSeparator(strName))) return -1;
                strPath = Path.Combine(ToLocalSeparator(strDir), ToLocalSeparator(strName));
                // GetFullPath resolves "." and ".." segments, so "C:\a\b" plus "..\c.txt" becomes
                // "C:\a\c.txt".
                strPath = Path.GetFullPath(strPath);
            }
            catch (PathTooLongException)
            {
                // strPath still holds the Path.Combine result here, so the caller can show the
                // overlong path in its message.
                return 0;
            }
            catch
            {
                return -1;
            }
            // The limit is strict: a 259-character result returns 1, and 260 or more returns 0.
            return strPath.Length < PathDefine.nMaxPath ? 1 : 0;
        }

        /// <summary>
        /// 基準フォルダーからの相対パス（または絶対パス）を絶対パスにする
        /// </summary>
        /// <param name="strCurDir">基準フォルダーパス</param>
        /// <param name="strRelPath">相対パス（「.\」「..\」も可）または絶対パス</param>
        /// <param name="strFullPath">絶対パス</param>
        /// <param name="strErrMsg">失敗した場合のエラーメッセージ</param>
        public static bool GetFullPath(string strCurDir, string strRelPath, out string strFullPath, out string strErrMsg)
        {
            strErrMsg = "";
            // Only the failure codes are handled. Code 1 falls through to true.
            switch (TryCombine(strCurDir, strRelPath, out strFullPath))
            {
                case -1:
                    strErrMsg = $"パス[{strRelPath}]の絶対パスの取得に失敗しました。";
                    return false;
                case 0:
                    strErrMsg = $"パス[{strFullPath}]の文字数が制限値を超えています。";
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 基準のフォルダーから対象への相対パスを返す（先頭に区切り文字は付かない）。ルートが違う場合は対象の絶対パス
        /// </summary>
        /// <param name="strBasePath">基準のファイルパス、または末尾が区切り文字のフォルダーパス</param>
        /// <param name="strTargetPath">対象のパス</param>
        public static string GetRelPath(string strBasePath, string strTargetPath)
        {
            string strBase = ToLocalSeparator(strBasePath);
            // A base without a trailing separator is treated as a file, so its folder is used:
            // "C:\a\b\f.dwg" gives "C:\a\b".
            string strBaseDir = strBase.EndsWith(Path.DirectorySeparatorChar.ToString()) ? strBase : GetDir(strBase);
            string[] strBases = SplitPath(strBaseDir);
            string strTarget = Path.GetFullPath(ToLocalSeparator(strTargetPath));
            string[] strTargets = SplitPath(strTarget);
            int n = 0;
            while (n < strBases.Length && n < strTargets.Length && string.Equals(strBases[n], strTargets[n], StringComparison.OrdinalIgnoreCase)) n++;
            // n is 0 when the roots differ, for example on different drives. No relative path
            // exists then, so the absolute target is returned.
            if (n == 0) return strTarget;
            // Emits one ".." for each unmatched base segment, then the rest of the target. Base
            // ["C:","a","b"] and target ["C:","a","c","d.xlsx"] give n=2 and "..\c\d.xlsx". A
            // target equal to the base folder gives "".
            return string.Join(Path.DirectorySeparatorChar.ToString(), Enumerable.Repeat("..", strBases.Length - n).Concat(strTargets.Skip(n)));
        }

        /// <summary>
        /// ファイルのフォルダーパスを返す
        /// </summary>
        /// <returns>フォルダーパス（取得できなければ空）</returns>
        public static string GetDir(string strPath)
        {
            // Any failure becomes an empty string, and the message is discarded.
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
                // The trailing separator is trimmed first, so "C:\a\b\" gives "C:\a" and not
                // "C:\a\b". A null result or any exception, such as on null input, ends up as
                // empty and is reported as a failure.
                strDir = Path.GetDirectoryName(ToLocalSeparator(strPath).TrimEnd(Path.DirectorySeparatorChar)) ?? "";
            }
            catch
            {
                strDir = "";
            }
            if (strDir.Length < 1)
            {
                strErrMsg = $"パス[{strPath}]のフォルダーパスの取得に失敗しました。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// プラグインのDLLと同じフォルダーのファイルパス
        /// </summary>
        public static string GetFilePathInExeDir(string strFileName)
        {
            // EscapedCodeBase is turned into a Uri so that LocalPath gives an unescaped
            // file-system path; for example, "%20" becomes a space.
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(Common).Assembly.EscapedCodeBase).LocalPath), strFileName);
        }

        /// <summary>
        /// 同じフォルダーか（大文字小文字を区別しない）
        /// </summary>
        /// <param name="bIsDir1">strPath1がフォルダーパスか（falseならファイルパスとしてそのフォルダーを比べる）</param>
        /// <param name="bIsDir2">strPath2がフォルダーパスか（falseならファイルパスとしてそのフォルダーを比べる）</param>
        public static bool IsSameDir(string strPath1, string strPath2, bool bIsDir1, bool bIsDir2)
        {
            try
            {
                // File paths are compared by their folder. If GetDir fails it returns "", and
                // NormalizeDir keeps it "".
                string strDir1 = NormalizeDir(bIsDir1 ? strPath1 : GetDir(strPath1));
                string strDir2 = NormalizeDir(bIsDir2 ? strPath2 : GetDir(strPath2));
                // The length check stops two empty results from counting as the same folder.
                return strDir1.Length > 0 && string.Equals(strDir1, strDir2, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// フォルダーstrDirがフォルダーstrBaseDirと同じか、その中にあるか
        /// </summary>
        private static bool IsInDir(string strBaseDir, string strDir)
        {
            string strBase = NormalizeDir(strBaseDir);
            string strTarget = NormalizeDir(strDir);
            // A separator is appended before StartsWith so "C:\ab" is not counted as inside
            // "C:\a". TrimEnd first keeps a root, normalized to "C:", from getting a doubled
            // separator.
            return strBase.Length > 0 && (string.Equals(strBase, strTarget, StringComparison.OrdinalIgnoreCase)
                || strTarget.StartsWith(strBase.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 比較用のフォルダーの絶対パス（末尾の区切り文字なし）
        /// </summary>
        private static string NormalizeDir(string strDir)
        {
            if (string.IsNullOrEmpty(strDir)) return "";
            string strFull = Path.GetFullPath(ToLocalSeparator(strDir));
            // Trailing separators are removed so "C:\a\" and "C:\a" compare equal. If trimming
            // would leave nothing, the untrimmed path is kept.
            string strTrim = strFull.TrimEnd(Path.DirectorySeparatorChar);
            return strTrim.Length > 0 ? strTrim : strFull;
        }

        /// <summary>
        /// パスを要素に分ける（区切り文字はどちらでもよい）
        /// </summary>
        private static string[] SplitPath(string strPath)
        {
            // Trimming before the split avoids an empty last element, so "C:\a\b\" gives
            // ["C:","a","b"].
            return Path.GetFullPath(ToLocalSeparator(strPath)).TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// 区切り文字「\」「/」をこの環境の区切り文字にする
        /// </summary>
        private static string ToLocalSeparator(string strPath)
        {
            // A null path comes back as null through ?. and is not converted.
            return strPath?.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }
        #endregion

        #region パス・名前のチェック
        /// <summary>
        /// パスに使用できない文字・名前がないかチェック
        /// </summary>
        /// <param name="strPath">パス（相対パスも可）</param>
        /// <param name="strErrMsg">エラーメッセージ</param>
        /// <param name="bAllowEmpty">空欄を許すか</param>
        /// <param name="bIsFilePath">ファイルパスか（最後の要素をファイル名の規則でもチェックする）</param>
        public static bool CheckPathChar(string strPath, out string strErrMsg, bool bAllowEmpty = false, bool bIsFilePath = false)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(strPath))
            {
                if (bAllowEmpty) return true;
                strErrMsg = "パスが空欄です。";
                return false;
            }
            // Only the last colon is checked, and it passes only at index 1 after a letter. "C:\x"
            // passes, but "C:\a:b" (last colon at 5) and "1:\x" fail.
            int nColon = strPath.LastIndexOf(':');
            if (strPath.IndexOfAny(PathDefine.InvalidPathChars) > -1 || (nColon > -1 && !(nColon == 1 && char.IsLetter(strPath[0]))))
            {
                strErrMsg = $"パス[{strPath}]にパスに使用できない文字（\" < > | * ? :）が含まれています。";
                return false;
            }
            // Each segment is tested for reserved names. For example, "C:\work\nul.txt\" is
            // flagged at "nul.txt". Empty segments from doubled separators are never reserved.
            string[] strNames = strPath.TrimEnd(PathDefine.Separators).Split(PathDefine.Separators);
            string strReserved = strNames.FirstOrDefault(IsReservedName);
            if (strReserved != null)
            {
                strErrMsg = $"パス[{strPath}]にファイル・フォルダー名に使用できない名前[{strReserved}]が含まれています。";
                return false;
            }
            string strLast = strNames.Last();
            // "." and ".." are allowed as the last element because they are relative references,
            // not file names.
            if (bIsFilePath && strLast != "." && strLast != ".." && (strLast.EndsWith(".") || strLast.EndsWith(" ")))
            {
                strErrMsg = $"ファイルパス[{strPath}]の末尾にピリオド・空白は使用できません。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// ファイル・フォルダー名に使用できない文字・名前がないかチェック
        /// </summary>
        /// <param name="strName">ファイル・フォルダー名</param>
        /// <param name="strErrMsg">エラーメッセージ（対象の呼び名に続ける形）</param>
        /// <param name="bAllowEmpty">空欄を許すか</param>
        /// <param name="bAllowReservedName">システムの予約名（CON、PRN等）を許すか</param>
        public static bool CheckFileNameChar(string strName, out string strErrMsg, bool bAllowEmpty = false, bool bAllowReservedName = false)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(strName))
            {
                if (bAllowEmpty) return true;
                strErrMsg = "が空欄です。";
                return false;
            }
            // The file-name character set also contains both separators and ":", so any path with
            // a folder part fails here.
            if (strName.IndexOfAny(PathDefine.InvalidFileNameChars) > -1)
            {
                strErrMsg = $"[{strName}]にファイル・フォルダー名に使用できない文字（\\ / : * ? \" < > |）が含まれています。";
                return false;
            }
            if (!bAllowReservedName && IsReservedName(strName))
            {
                strErrMsg = $"[{strName}]はファイル・フォルダー名に使用できない名前です。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// システムの予約名（拡張子を除いた部分がCON、PRN等）か
        /// </summary>
        private static bool IsReservedName(string strName)
        {
            // Only the text before the first dot is compared, after trailing spaces are trimmed.
            // So "con.txt", "COM1.tar.gz" and "NUL .x" are reserved, but "CONSOLE" is not.
            return PathDefine.ReservedNames.Contains(strName.Split('.')[0].TrimEnd(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// OneDriveで使用できるファイル名かチェック
        /// </summary>
        /// <param name="strPath">ファイルパス（ファイル名をチェックする）</param>
        public static bool IsValidFileNameOnOneDrive(string strPath, out string strErrMsg)
        {
            strErrMsg = "";
            // Null is treated as empty. Trailing separators are trimmed before the last segment is
            // taken. With no separator, LastIndexOf gives -1, +1 gives 0, and the whole string is
            // kept.
            string strName = ToLocalSeparator(strPath ?? "").TrimEnd(Path.DirectorySeparatorChar);
            strName = strName.Substring(strName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            // An empty or reserved name fails through CheckFileNameChar's defaults. The other
            // rules reject a leading or trailing space, a trailing dot, a "~$" prefix, "_vti_"
            // anywhere, or an exact ".lock" or "desktop.ini".
            if (!CheckFileNameChar(strName, out _) || strName.StartsWith(" ") || strName.EndsWith(" ") || strName.EndsWith(".")
                || strName.StartsWith("~$") || strName.IndexOf("_vti_", StringComparison.OrdinalIgnoreCase) > -1
                || PathDefine.OneDriveInvalidNames.Contains(strName, StringComparer.OrdinalIgnoreCase))
            {
                strErrMsg = $"ファイル名[{strName}]はOneDriveで使用できない名前です。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// フォルダーパスの文字数チェック
        /// </summary>
        public static bool CheckDirLength(string strDir, out string strErrMsg)
        {
            strErrMsg = "";
            // Null counts as too long. The limit is inclusive: 247 characters pass and 248 fail,
            // unlike the strict 260 check in TryCombine.
            if (strDir == null || strDir.Length > PathDefine.nMaxDirPath)
            {
                strErrMsg = $"フォルダーパス[{strDir}]の文字数が制限値（{PathDefine.nMaxDirPath}文字）を超えています。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Excelで開けるパスの文字数かチェック
        /// </summary>
        public static bool CheckExcelPathLength(string strPath, out string strErrMsg)
        {
            strErrMsg = "";
            // Null fails. A 218-character path passes and 219 fails.
            if (strPath == null || strPath.Length > PathDefine.nMaxExcelPath)
            {
                strErrMsg = $"パス[{strPath}]の文字数がExcelで使用できる制限値（{PathDefine.nMaxExcelPath}文字）を超えています。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Excelファイル（拡張子 .xlsx .xlsm .xls）か
        /// </summary>
        public static bool IsExcel(string strPath)
        {
            // GetExtension includes the dot, and the match ignores case. ".XLSX" matches, while
            // ".xlsb" or no extension does not.
            string strExt = Path.GetExtension(ToLocalSeparator(strPath ?? ""));
            return new[] { ".xlsx", ".xlsm", ".xls" }.Contains(strExt, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 選択したコントロールファイルが図面と同じフォルダー（再付与データは図面フォルダーの再付与用データセットフォルダー内）にあるか
        /// </summary>
        public static bool CheckSelCtrlDirIsSameAsDocDir(string strDocDir, string strCtrlPath, out string strErrMsg)
        {
            strErrMsg = "";
            // Accepts a control file directly in the drawing folder, or one at any depth under the
            // reassignment data folder. The folder lookup runs only when the first test fails, and
            // if the lookup itself fails only the first test applies.
            if (IsSameDir(strDocDir, strCtrlPath, true, false)
                || (ExcelIO.GetReasgDataFolderPath(strDocDir, out string strReasgDir, out _) && IsInDir(strReasgDir, GetDir(strCtrlPath))))
            {
                return true;
            }
            strErrMsg = $"コントロールファイル[{strCtrlPath}]が図面と同じフォルダー[{strDocDir}]にありません。\r\n図面と同じフォルダーのコントロールファイルを選択してください。";
            return false;
        }

        /// <summary>
        /// 選択した再付与データのコントロールファイルが、図面フォルダーの再付与用データセットフォルダー内にあるか
        /// </summary>
        public static bool CheckSelCtrlDirIsInReasgDataFolder(string strDocDir, string strCtrlPath, out string strErrMsg)
        {
            // If the folder cannot be resolved, the lookup's own error message is passed through
            // unchanged.
            if (!ExcelIO.GetReasgDataFolderPath(strDocDir, out string strReasgDir, out strErrMsg)) return false;
            // IsInDir accepts the folder itself as well as any subfolder.
            if (IsInDir(strReasgDir, GetDir(strCtrlPath))) return true;
            strErrMsg = $"再付与データのコントロールファイル[{strCtrlPath}]が再付与用データセットフォルダー[{strReasgDir}]内にありません。";
            return false;
        }

        /// <summary>
        /// コントロールファイルの対象図面が現在の図面と同じかチェックし、違う場合はメッセージを表示する
        /// </summary>
        /// <param name="owner">メッセージの親ウィンドウ</param>
        /// <param name="strDocPath">現在の図面ファイルパス</param>
        /// <param name="strTargetDwgPath">コントロールファイルの対象図面ファイルパス</param>
        public static bool CheckTargetDwgIsSame(IWin32Window owner, string strDocPath, string strTargetDwgPath)
        {
            bool bIsSame;
            try
            {
                // An empty target counts as a mismatch without calling GetFullPath. A malformed
                // path that throws also counts as a mismatch, and the message is shown in both
                // cases.
                bIsSame = !string.IsNullOrEmpty(strTargetDwgPath) && string.Equals(Path.GetFullPath(ToLocalSeparator(strDocPath)),
                                                  Path.GetFullPath(ToLocalSeparator(strTargetDwgPath)), StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                bIsSame = false;
            }
            if (!bIsSame)
            {
                ShowErrMsg($"コントロールファイルの対象図面[{strTargetDwgPath}]が現在の図面[{strDocPath}]と異なります。\r\n" +
                           "現在の図面を対象とするコントロールファイルを選択してください。", owner);
            }
            return bIsSame;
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
                // CreateDirectory also creates missing parent folders and succeeds when the folder
                // already exists.
                Directory.CreateDirectory(ToLocalSeparator(strDir));
                return true;
            }
            catch
            {
                strErrMsg = $"フォルダー[{strDir}]の作成に失敗しました。";
                return false;
            }
        }

        /// <summary>
        /// ファイルがあれば（読み取り専用でも）削除する。削除できなくてもエラーにしない
        /// </summary>
        public static void DeleteFile(string strPath)
        {
            try
            {
                // Any error, such as a locked file or missing permission, is swallowed, so a
                // return does not guarantee that the file is gone.
                if (string.IsNullOrEmpty(strPath) || !File.Exists(strPath)) return;
                // The ReadOnly attribute is cleared first, because File.Delete refuses read-only
                // files.
                File.SetAttributes(strPath, FileAttributes.Normal);
                File.Delete(strPath);
            }
            catch
            {
            }
        }
        #endregion
    }
}
