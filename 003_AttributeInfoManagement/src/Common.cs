/*
 * Gathers helpers shared by the plugin's forms: message boxes with a fixed title, null and empty
 * checks, conversion between Excel column names and numbers, sheet name validation and aliasing,
 * recovering a group name from a check sheet name, and Excel file pickers. Sheet name work runs
 * through CheckSheetName. ConvertToAliasSheetName calls it twice: once to decide which names need
 * an alias, and again to validate each alias it builds. SelectExcelFile delegates to
 * SelectExcelFiles with multiselect off. The group lookup relies on the delimiter in XmlData and
 * on the suffix from MngDefs, so it only works for sheet names built with those same parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AttributeInfoManagement.Data;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 共通処理クラス（メッセージ、値・名前のチェックと変換）
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// 共通処理で使用する定数
        /// </summary>
        private static class ComDefine
        {
            /// <summary>Excelシート名の最大文字数</summary>
            public const int nMaxSheetName = 31;
            /// <summary>Excelの最大列数（XFD列）</summary>
            public const int nMaxColNum = 16384;
            /// <summary>Excelシート名に使用できない文字</summary>
            public static readonly char[] InvalidSheetChars = { '[', ']', ':', '*', '?', '/', '\\' };
            /// <summary>Excelが予約しているシート名</summary>
            public const string strReservedSheetName = "History";
            /// <summary>以前のライセンス自動取得設定ファイル名</summary>
            public const string strAutoLicCheckInFileName = "AutoLicCheckIn.txt";
            /// <summary>ライセンス自動取得の初期設定値</summary>
            public const bool bInitVal_AutoCheckIn = true;
        }

        #region メッセージ
        /// <summary>
        /// エラーメッセージを表示する
        /// </summary>
        /// <param name="strMsg">メッセージ</param>
        /// <param name="owner">親ウィンドウ（nullも可）</param>
        /// <param name="strTitle">タイトル</param>
        public static void ShowErrMsg(string strMsg, IWin32Window owner = null, string strTitle = PubDefine.C3DMessageBoxTitle)
        {
            MessageBox.Show(owner, strMsg, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 処理の成功メッセージを表示する
        /// </summary>
        public static void ShowSuccessMsg(IWin32Window owner, string strMsg, string strTitle = PubDefine.C3DMessageBoxTitle)
        {
            MessageBox.Show(owner, strMsg, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 情報メッセージを表示する
        /// </summary>
        public static void ShowInfoMsg(IWin32Window owner, string strMsg, string strTitle)
        {
            // Shows the same box as ShowSuccessMsg, except that the caller must always supply the
            // title.
            MessageBox.Show(owner, strMsg, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 編集中のコントロールファイルを保存するかユーザーに確認する
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="strCtrlPath">編集中のコントロールファイルパス</param>
        /// <returns>1：保存する、0：保存しない、-1：キャンセル</returns>
        public static int ShowMsg_SaveEditingCtrl(IWin32Window owner, string strCtrlPath)
        {
            // Any result other than Yes or No ends in the default branch as -1. This includes
            // closing the box with Esc or the close button.
            switch (MessageBox.Show(owner, $"コントロールファイル[{Path.GetFileName(strCtrlPath)}]の編集内容を保存しますか？",
                                    PubDefine.C3DMessageBoxTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    return 1;
                case DialogResult.No:
                    return 0;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// 複数の文（「。」区切り）をつなげたメッセージを、文ごとに改行する
        /// </summary>
        public static string InsertNewLineToMsg(this string strMsg)
        {
            if (string.IsNullOrEmpty(strMsg)) return strMsg;
            // The lookahead skips a 。 that is already followed by a line break or sits at the end.
            // Lines are therefore not broken twice and no trailing newline is added. For example,
            // "A。B。" becomes "A。\r\nB。".
            return Regex.Replace(strMsg, "。(?!\r?\n|$)", "。\r\n");
        }
        #endregion

        #region 値のチェック・変換
        /// <summary>
        /// 値がnull、または文字列にすると空か
        /// </summary>
        public static bool IsNullOrEmpty(this object obj)
        {
            // Works on any object through ToString, so DBNull.Value, whose ToString is empty, also
            // counts as empty.
            return obj == null || string.IsNullOrEmpty(obj.ToString());
        }

        /// <summary>
        /// 値がnull、または文字列にすると空白のみか
        /// </summary>
        public static bool IsNullOrWhiteSpace(this object obj)
        {
            return obj == null || string.IsNullOrWhiteSpace(obj.ToString());
        }

        /// <summary>
        /// 改行を取り除く（セル内改行のある見出しから属性名称を作る）
        /// </summary>
        public static string RemoveNewLine(string str)
        {
            // A null input returns null because of the ?. operator. \r and \n are removed
            // separately, so CRLF, LF and a lone CR all disappear.
            return str?.Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// URL（http、https、ftp）か
        /// </summary>
        public static bool IsURL(string str)
        {
            // Only absolute URIs with an http, https or ftp scheme pass. Relative paths, file URIs
            // and null all return false.
            return Uri.TryCreate(str, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp);
        }

        /// <summary>
        /// 列番号を列名に変換する（1→A、27→AA）
        /// </summary>
        /// <returns>列名（1未満は空）</returns>
        public static string ConvertToColName(int nColNum)
        {
            string strColName = "";
            // Uses base 26 with no zero digit; subtracting 1 before % and / makes 26 give Z
            // instead of a carry. For 28: (28-1)%26 = 1 gives B, then (28-1)/26 = 1 gives A, so
            // the result is AB. Zero or a negative number skips the loop and returns an empty
            // string.
            for (int n = nColNum; n > 0; n = (n - 1) / 26)
            {
                strColName = (char)('A' + (n - 1) % 26) + strColName;
            }
            return strColName;
        }

        /// <summary>
        /// 列名を列番号に変換する（A→1、AA→27）
        /// </summary>
        /// <returns>true：変換できた、false：列名ではない（英字以外を含む、XFD列を超える）</returns>
        public static bool ConvertToColNum(string strColName, out int nColNum)
        {
            nColNum = 0;
            if (string.IsNullOrEmpty(strColName)) return false;
            // Upper-casing makes the input case-insensitive. Each letter adds its 1-based value
            // after shifting the total by 26; for AB this is 0*26+1 = 1, then 1*26+2 = 28.
            foreach (char c in strColName.ToUpperInvariant())
            {
                if (c < 'A' || c > 'Z') { nColNum = 0; return false; }
                nColNum = nColNum * 26 + (c - 'A' + 1);
                // The limit is checked after each letter, so a long string fails before the int
                // can overflow. XFD gives 16384 and passes; XFE gives 16385 and fails. On every
                // false return, nColNum is reset to 0.
                if (nColNum > ComDefine.nMaxColNum) { nColNum = 0; return false; }
            }
            return true;
        }

        /// <summary>
        /// Excelのシート名として使用できるかチェック
        /// </summary>
        /// <param name="strSheetName">シート名</param>
        /// <param name="strErrMsg">エラーメッセージ（対象の呼び名に続ける形）</param>
        /// <returns>1：使用可、0：予約された名前(History)、-1：空欄か文字数超過、-2：使用できない文字を含む</returns>
        public static int CheckSheetName(string strSheetName, out string strErrMsg)
        {
            strErrMsg = "";
            if (string.IsNullOrEmpty(strSheetName))
            {
                strErrMsg = "が空欄です。";
                return -1;
            }
            // Characters are checked before length, so a name that is both too long and contains a
            // bad character returns -2. An apostrophe is only rejected at the start or the end of
            // the name.
            if (strSheetName.IndexOfAny(ComDefine.InvalidSheetChars) > -1 || strSheetName.StartsWith("'") || strSheetName.EndsWith("'"))
            {
                strErrMsg = $"[{strSheetName}]にExcelシート名に使用できない文字（[ ] : * ? / \\）が含まれているか、先頭・末尾が「'」です。";
                return -2;
            }
            if (strSheetName.Length > ComDefine.nMaxSheetName)
            {
                strErrMsg = $"[{strSheetName}]の文字数がExcelシート名の制限値（{ComDefine.nMaxSheetName}文字）を超えています。";
                return -1;
            }
            // The reserved name test runs last, so 0 is only returned for a name that is otherwise
            // valid. Because case is ignored, "history" is rejected too.
            if (string.Equals(strSheetName, ComDefine.strReservedSheetName, StringComparison.OrdinalIgnoreCase))
            {
                strErrMsg = $"[{strSheetName}]はExcelが予約しているシート名のため使用できません。";
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// そのままExcelのシート名にできない名前（使用できない文字、31文字超過、大文字小文字を無視した重複）に別名を付ける
        /// </summary>
        /// <param name="lstNames">シート名にする名前</param>
        /// <param name="dictNameAndAlias">別名を付けた名前と別名（そのまま使える名前は含まない）</param>
        public static void ConvertToAliasSheetName(List<string> lstNames, out Dictionary<string, string> dictNameAndAlias)
        {
            dictNameAndAlias = new Dictionary<string, string>();
            HashSet<string> setUsed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<string> lstNeedAlias = new List<string>();
            // First pass: Distinct removes exact repeats only. A name keeps itself only if it is
            // valid and is not a case-insensitive repeat of a name already kept. For example, with
            // "Data" and "DATA", "Data" is kept and "DATA" needs an alias. Kept names are entered
            // in setUsed before any alias is built, so no alias can collide with them.
            foreach (string strName in lstNames.Distinct())
            {
                if (CheckSheetName(strName, out _) == 1 && setUsed.Add(strName)) continue;
                lstNeedAlias.Add(strName);
            }
            foreach (string strName in lstNeedAlias)
            {
                // Bad characters become '_', and apostrophes are trimmed from both ends. A null
                // name, or one made only of apostrophes, falls back to "Sheet".
                string strBase = new string((strName ?? "").Select(c => ComDefine.InvalidSheetChars.Contains(c) ? '_' : c).ToArray()).Trim('\'');
                if (strBase.Length < 1) strBase = "Sheet";
                string strAlias = strBase.Length > ComDefine.nMaxSheetName ? strBase.Substring(0, ComDefine.nMaxSheetName) : strBase;
                // The loop condition first tries to claim the alias and then validates it. If
                // either step fails, it appends "(2)", "(3)" and so on, shortening the base so the
                // total stays within 31 characters. For example, "DATA" is already taken as "Data"
                // and becomes "DATA(2)". "History" is claimed, then rejected as reserved, and
                // becomes "History(2)".
                for (int n = 2; !setUsed.Add(strAlias) || CheckSheetName(strAlias, out _) != 1; n++)
                {
                    string strNo = $"({n})";
                    strAlias = (strBase.Length > ComDefine.nMaxSheetName - strNo.Length ? strBase.Substring(0, ComDefine.nMaxSheetName - strNo.Length) : strBase) + strNo;
                }
                dictNameAndAlias.Add(strName, strAlias);
            }
        }
        #endregion

        #region プロパティセット定義・属性データ
        /// <summary>
        /// 指定グループのキーリストのプロパティセット定義名（確認ファイルのキーリストシート名）
        /// </summary>
        public static string GetLstProSetName(XmlData xmlData, string strGrpName)
        {
            return MngDefs.GetLstProSetDefName(xmlData, strGrpName);
        }

        /// <summary>
        /// 確認ファイルのシート名（グループ名＋区切り文字＋キーリスト、またはプロパティ名）からグループ名を取得する
        /// </summary>
        /// <returns>true：取得できた、false：シート名にグループ名が含まれていない</returns>
        public static bool GetTargetGrpFromCheckSheet(XmlData xmlData, string strSheetName, out string strGrpName, out string strErrMsg)
        {
            strGrpName = "";
            strErrMsg = "";
            string strDelimiter = xmlData.Delimiter.ProSetDef;
            string strLstSuffix = GetLstProSetName(xmlData, ""); // 区切り文字＋キーリスト
            // A key list sheet is cut where its suffix begins. Any other sheet is cut at the last
            // delimiter, so a group name that itself contains the delimiter still comes back
            // whole. nIdx < 1 also rejects a name with nothing before the cut, such as one that
            // starts with the delimiter.
            int nIdx = string.IsNullOrEmpty(strSheetName) ? -1
                : strSheetName.EndsWith(strLstSuffix) ? strSheetName.Length - strLstSuffix.Length
                : strSheetName.LastIndexOf(strDelimiter);
            if (nIdx < 1)
            {
                strErrMsg = $"シート名[{strSheetName}]からグループ名を取得できません。";
                return false;
            }
            strGrpName = strSheetName.Substring(0, nIdx);
            return true;
        }

        /// <summary>
        /// 属性付与条件の対象オブジェクト型を重複なく列挙順に取得する
        /// </summary>
        /// <returns>true：1つ以上取得できた、false：対象オブジェクト型がない</returns>
        public static bool GetTargetObjTypes(List<AssignCondData> lstCondDatas, out List<AssignCondData.OBJ_TYPE> lstObjTypes)
        {
            // A null list, null entries and null TargetObjs are skipped. None is dropped, and the
            // result is sorted by enum value rather than by first appearance.
            lstObjTypes = (lstCondDatas ?? new List<AssignCondData>())
                .Where(c => c?.TargetObjs != null).SelectMany(c => c.TargetObjs)
                .Where(o => o != AssignCondData.OBJ_TYPE.None).Distinct().OrderBy(o => o).ToList();
            return lstObjTypes.Count > 0;
        }

        /// <summary>
        /// キーフラグが1つだけ設定されているかチェック
        /// </summary>
        public static bool CheckKeyFlagCount(List<TplSheetData> lstTplSheetDatas, out string strErrMsg)
        {
            strErrMsg = "";
            // A null list counts as zero flags and gets the "not set" message.
            int nCount = lstTplSheetDatas?.Count(t => t.KeyFlag) ?? 0;
            if (nCount < 1)
            {
                strErrMsg = "キーフラグが設定されていません。キーフラグは1つ設定してください。";
                return false;
            }
            if (nCount > 1)
            {
                strErrMsg = "キーフラグが複数設定されています。キーフラグは1つ設定してください。";
                return false;
            }
            return true;
        }
        #endregion

        #region 画面部品
        /// <summary>
        /// グリッドの列に対応するデータテーブルの列番号（データテーブルの列名はグリッドの列名）
        /// </summary>
        /// <returns>列番号（ない場合は-1）</returns>
        public static int GetDgvColIdx(System.Data.DataTable dt, DataGridViewColumn col)
        {
            // A bound column is matched by its DataPropertyName; an unbound column falls back to
            // its Name. Returns -1 when the table has no such column.
            return dt.Columns.IndexOf(string.IsNullOrEmpty(col.DataPropertyName) ? col.Name : col.DataPropertyName);
        }

        /// <summary>
        /// コンボボックスのドロップダウン幅を、最も長い項目が見える幅にする
        /// </summary>
        public static void SetCmbDropDownWidth(ComboBox cmb)
        {
            int nWidth = cmb.Width;
            foreach (object item in cmb.Items)
            {
                // Starts from the box width so the drop-down never becomes narrower than the box.
                // The scrollbar width is added so the longest text stays visible when a scrollbar
                // appears.
                nWidth = Math.Max(nWidth, TextRenderer.MeasureText(cmb.GetItemText(item), cmb.Font).Width + SystemInformation.VerticalScrollBarWidth);
            }
            cmb.DropDownWidth = nWidth;
        }

        /// <summary>
        /// Excelファイルを1つ選択する
        /// </summary>
        /// <returns>true：選択された、false：キャンセル</returns>
        public static bool SelectExcelFile(IWin32Window owner, string strInitDir, string strTitle, out string strPath)
        {
            strPath = "";
            // SelectExcelFiles guarantees at least one path on success, and with multiselect off
            // the first path is the user's choice.
            if (!SelectExcelFiles(owner, strInitDir, strTitle, out string[] strPaths, false)) return false;
            strPath = strPaths[0];
            return true;
        }

        /// <summary>
        /// Excelファイルを選択する（複数可）
        /// </summary>
        /// <returns>true：選択された、false：キャンセル</returns>
        public static bool SelectExcelFiles(IWin32Window owner, string strInitDir, string strTitle, out string[] strPaths, bool bMultiselect = true)
        {
            strPaths = new string[0];
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = strTitle;
                ofd.InitialDirectory = strInitDir;
                ofd.Filter = "Excelファイル (*.xlsx;*.xlsm;*.xls)|*.xlsx;*.xlsm;*.xls";
                ofd.Multiselect = bMultiselect;
                // Restores the process's current directory after the dialog closes, so relative
                // paths used elsewhere are not shifted.
                ofd.RestoreDirectory = true;
                // On cancel, strPaths stays an empty array rather than null.
                if (ofd.ShowDialog(owner) != DialogResult.OK || ofd.FileNames.Length < 1) return false;
                strPaths = ofd.FileNames;
                return true;
            }
        }
        #endregion

        #region ライセンス自動取得（以前の設定ファイル）
        /// <summary>
        /// 以前のライセンス自動取得設定ファイル（DLLと同じフォルダー）のパス
        /// </summary>
        public static string GetAutoLicCheckInPath()
        {
            return GetFilePathInExeDir(ComDefine.strAutoLicCheckInFileName);
        }

        /// <summary>
        /// 以前のライセンス自動取得設定ファイルの設定がONか（内容が「0」「OFF」ならOFF）。ファイルが無ければ初期設定値
        /// </summary>
        /// <param name="strPath">設定ファイルパス（空なら GetAutoLicCheckInPath）</param>
        public static bool IsON_AutoLicCheckIn(string strPath)
        {
            // An empty path uses the default settings file.
            if (string.IsNullOrEmpty(strPath)) strPath = GetAutoLicCheckInPath();
            try
            {
                if (!File.Exists(strPath)) return ComDefine.bInitVal_AutoCheckIn;
                string strVal = File.ReadAllText(strPath).Trim();
                // Only "0" or "OFF" (in any case, with surrounding whitespace ignored) turns the
                // setting off. Any other content, including an empty file, means on. A missing or
                // unreadable file returns the initial value.
                return !(strVal == "0" || string.Equals(strVal, "OFF", StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
                return ComDefine.bInitVal_AutoCheckIn;
            }
        }
        #endregion
    }
}
