/*
 * Shared static helpers for the add-in: error and success message boxes, a sentence line-break
 * helper, an .xlsx picker, small value conversions, and a switch that enables or disables every
 * open form together. That switch also sets Command.IsExecuting_LongProcess, so the disabled state
 * and the long-process flag always change at the same time. Callers must pass true again after a
 * long task to clear both. DpiScale reads the screen DPI on each access rather than caching it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    /// <summary>
    /// 共通処理クラス（メッセージ表示・値の変換）。パス、Navisworks、レジストリ、Excelの処理は Common.Path.cs、Common.Navis.cs、Common.RegistryAndExcel.cs にある。
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// 共通定義
        /// </summary>
        public static class PubDefine
        {
            /// <summary>
            /// 対応するNavisworksのバージョン（西暦の下2桁）。製品コード"31"+NWVer、レジストリ"20"+NWVerに使う
            /// </summary>
            public const string NWVer = "24";

            /// <summary>
            /// 画面タイトルの末尾に付けるバージョン表記
            /// </summary>
            public static string NWVer_FormTitle { get; } = " (Navisworks 20" + NWVer + ")";

            /// <summary>
            /// 画面の拡大率（96dpiを1とする）
            /// </summary>
            public static float DpiScale
            {
                get
                {
                    try
                    {
                        // Graphics.FromHwnd(IntPtr.Zero) gives the desktop's device context, so
                        // the scale is screen DPI over 96; for example, 144 dpi gives 1.5.
                        using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) return g.DpiX / 96f;
                    }
                    catch
                    {
                        // Any failure to read the DPI falls back to 1, which means no scaling.
                        return 1f;
                    }
                }
            }

            /// <summary>
            /// 属性情報ファイルのシートのデータ開始位置（行, 列）。見出し行はその1行上（AutoCAD版と同じ）
            /// </summary>
            public static (int intRowIndexFirst, int intColIndexFirst) InfoSheetFirst { get; } = (2, 1);
        }

        /// <summary>
        /// COMブリッジで生成するオブジェクトの種類（nwEObjectTypeと同じ値）
        /// </summary>
        public enum OaObjectType
        {
            /// <summary>
            /// Each member takes its number from the interop enum, so casting between the two types
            /// keeps the same meaning.
            /// </summary>
            eObjectType_nwOaURL = (int)Autodesk.Navisworks.Api.Interop.ComApi.nwEObjectType.eObjectType_nwOaURL,
            eObjectType_nwOaURLOverride = (int)Autodesk.Navisworks.Api.Interop.ComApi.nwEObjectType.eObjectType_nwOaURLOverride
        }

        #region メッセージ
        /// <summary>
        /// エラーメッセージを表示
        /// </summary>
        public static void ShowErrMsg(string strMsg, IWin32Window owner = null, string strTitle = "エラー")
        {
            // A null owner is allowed, and the box then opens without an owner window.
            MessageBox.Show(owner, strMsg, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 完了メッセージを表示
        /// </summary>
        public static void ShowSuccessMsg(IWin32Window owner, string strMsg, string strTitle = "完了")
        {
            MessageBox.Show(owner, strMsg, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 文ごと（「。」の後）に改行を入れる
        /// </summary>
        public static string InsertNewLineToMsg(string strMsg)
        {
            if (string.IsNullOrEmpty(strMsg)) return strMsg;
            // For example, "A。B。" becomes "A。\r\nB。\r\n", and the trailing break is trimmed to
            // give "A。\r\nB。". TrimEnd also strips any line breaks that were already at the end of
            // the input.
            return strMsg.Replace("。", "。\r\n").TrimEnd('\r', '\n');
        }

        /// <summary>
        /// 開いている全画面の有効・無効を切り替える。無効の間は長時間処理中とする
        /// </summary>
        /// <param name="bEnable">有効にするかどうか</param>
        /// <param name="bResetCursor">カーソルを戻す（無効化時は待機にする）かどうか</param>
        public static void ChangeEnabledOfAllForms(bool bEnable, bool bResetCursor = true)
        {
            // The loop runs over a snapshot list, not over Application.OpenForms itself, so
            // changing a form's state inside the loop does not touch the collection being
            // enumerated.
            foreach (Form frm in Application.OpenForms.Cast<Form>().ToList())
            {
                frm.Enabled = bEnable;
            }
            // The flag is always the inverse of bEnable.
            Command.IsExecuting_LongProcess = !bEnable;
            // When bResetCursor is false, the cursor is left as it is.
            if (bResetCursor) Cursor.Current = bEnable ? Cursors.Default : Cursors.WaitCursor;
        }

        /// <summary>
        /// Excelファイル選択ダイアログ
        /// </summary>
        /// <returns>true：選択された</returns>
        public static bool SelectExcelFile(IWin32Window owner, string strInitDir, string strTitle, out string strPath)
        {
            // A cancelled dialog leaves strPath as an empty string.
            strPath = "";
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = strTitle;
                ofd.InitialDirectory = strInitDir;
                ofd.Filter = "Excelファイル(*.xlsx)|*.xlsx";
                ofd.Multiselect = false;
                // The early return still disposes the dialog through the using block.
                if (ofd.ShowDialog(owner) != DialogResult.OK) return false;
                strPath = ofd.FileName;
            }
            return true;
        }
        #endregion

        #region 値の変換
        /// <summary>
        /// nullか、文字列にすると空か
        /// </summary>
        public static bool IsNullOrEmpty(object obj)
        {
            // An object whose ToString gives "" counts as empty, but whitespace does not.
            return obj == null || string.IsNullOrEmpty(obj.ToString());
        }

        /// <summary>
        /// 改行（セル内改行を含む）を取り除く
        /// </summary>
        public static string RemoveNewLine(string str)
        {
            if (str == null) return null;
            // CR and LF are removed one by one, so "\r\n", a lone "\n" (an in-cell line break) and
            // a lone "\r" all disappear.
            return str.Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// http(s)のURLか
        /// </summary>
        public static bool IsURL(string str)
        {
            // Relative strings, null, and schemes other than http and https (such as file or ftp)
            // all return false.
            return Uri.TryCreate(str, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// 列番号（1始まり）をExcelの列名に変換する（1→A、27→AA）。1未満は空
        /// </summary>
        public static string ConvToExcelColName(int nCol)
        {
            string strColName = "";
            // This is base 26 without a zero digit. For 28: (27)%26=1 gives 'B' and n becomes
            // 27/26=1; then 0 gives 'A', so the result is "AB". For 26: 25 gives 'Z' and n becomes
            // 0, so the result is "Z". Zero or a negative number skips the loop and returns "".
            for (int n = nCol; n > 0; n = (n - 1) / 26)
            {
                strColName = (char)('A' + (n - 1) % 26) + strColName;
            }
            return strColName;
        }

        /// <summary>
        /// シート名に使用できない属性名称にエイリアスのシート名（"エイリアス1"…）を割り当てる
        /// </summary>
        /// <param name="lstAttrNames">属性名称のリスト</param>
        /// <param name="dictAttrAndAlias">属性名称をキー、エイリアスを値としたディクショナリ</param>
        public static void ConvToAliasSheetName(List<string> lstAttrNames, out Dictionary<string, string> dictAttrAndAlias)
        {
            dictAttrAndAlias = new Dictionary<string, string>();
            int nAlias = 0;
            foreach (string strAttrName in lstAttrNames)
            {
                // Duplicate names are handled once. Only names for which CheckSheetName returns 0
                // or less receive an alias.
                if (dictAttrAndAlias.ContainsKey(strAttrName) || CheckSheetName(strAttrName, out _) > 0) continue;
                string strAlias;
                // The counter is shared across all names and skips any candidate that is itself an
                // attribute name. For example, if the list contains "エイリアス1", the first alias is
                // "エイリアス2".
                do { strAlias = "エイリアス" + (++nAlias).ToString(); } while (lstAttrNames.Contains(strAlias));
                dictAttrAndAlias.Add(strAttrName, strAlias);
            }
        }
        #endregion
    }
}
