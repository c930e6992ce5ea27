/*
 * Holds the settings for one hyperlink-information entry and converts its flags and category
 * between typed values and strings. Those strings are stored in the check file's XML and in the
 * locally saved definition file. Checkbox and default flags are stored as a mark string, and a
 * category as either a display label or an internal name. Each string-to-value conversion accepts
 * only an exact match and otherwise falls back to false or Lnk. LnkPro carries one link's name,
 * URL and category for output, and IsDefault is its only writable member.
 */
namespace AttributeInfoViewer.Data
{
    /// <summary>
    /// ハイパーリンク情報格納クラス
    /// </summary>
    public class LnkInfoData
    {
        /// <summary>
        /// ハイパーリンク情報に出力するハイパーリンク名・URL
        /// </summary>
        public struct LnkPro
        {
            /// <summary>
            /// Every new LnkPro starts with IsDefault false, and callers set the default
            /// afterwards. Because LnkPro is a struct, setting IsDefault on a copy, such as one
            /// read through a list indexer, leaves the stored element unchanged.
            /// </summary>
            public LnkPro(string strLnkName, string strURL, CATEGORY category)
            {
                this.LnkName = strLnkName;
                this.URL = strURL;
                this.Category = category;
                this.IsDefault = false;
            }

            public string LnkName { get; }
            public string URL { get; }
            public CATEGORY Category { get; }
            public bool IsDefault { get; set; }
        }

        /// <summary>
        /// ハイパーリンクのカテゴリ
        /// </summary>
        public enum CATEGORY
        {
            /// <summary>
            /// Lnk is also the fallback category when a stored label or internal name is not
            /// recognised.
            /// </summary>
            Lnk,
            Lbl
        }

        /// <summary>
        /// 確認ファイルのXML文字列に保存するハイパーリンク名・URLの種類の文字列の定義クラス
        /// </summary>
        private static class Define
        {
            // 確認ファイル内の対象有無の文字列
            public const string strChkVal_ON = "〇";
            public const string strChkVal_OFF = "";
            /// <summary>
            /// The default flag uses the same ON mark as the checkbox flag, so both kinds of
            /// conversion accept the same text.
            /// </summary>
            public const string strDefault_ON = "〇";
            public const string strDefault_OFF = "";

            // Category
            public static class Category
            {
                /// <summary>
                /// Display labels written to the check file's XML; ConvToCategory(string) matches
                /// them exactly.
                /// </summary>
                public const string strLnk = "ハイパーリンク";
                public const string strLbl = "ラベル";    
            }

            // 種別の内部名
            public static class CategoryInternalName
            {
                /// <summary>
                /// Internal names for the locally saved definition file, paired one-to-one with the
                /// display labels above by ConvToCategoryInternalName.
                /// </summary>
                public const string strLnk = "LcOaURLCategoryHyperlink";
                public const string strLbl = "LcOaURLCategoryTag";
            }
        }

        #region プロパティ
        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName { get; set; } = "";

        /// <summary>
        /// 一意名
        /// </summary>
        public string UniqueName { get; set; } = "";

        /// <summary>
        /// その他URLあるかどうか
        /// </summary>
        public bool Chk_OtherName { get; set; }

        /// <summary>
        /// 相対パスリンクあるかどうか
        /// </summary>
        public bool Chk_Path { get; set; }

        /// <summary>
        /// ハイパーリンクあるかどうか
        /// </summary>
        public bool Chk_Lnk { get; set; }

        /// <summary>
        /// 拡張子URLあるかどうか
        /// </summary>
        public bool Chk_Extension { get; set; }

        /// <summary>
        /// その他URL
        /// </summary>
        public string OtherName { get; set; } = "";

        /// <summary>
        /// デフォルトかどうか
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        /// 種別
        /// </summary>
        public CATEGORY Category { get; set; }
        #endregion

        /// <summary>
        /// (文字列)XMLの文字列→(ブール型)対象有無
        /// </summary>
        /// <param name="strChkVal">文字列</param>
        /// <returns>ブール型</returns>
        public static bool ConvToChkVal(string strChkVal)
        {
            // Only an exact match with the ON mark gives true; null or any other text reads as
            // false, so a mistyped mark quietly turns the flag off.
            return strChkVal == Define.strChkVal_ON;
        }

        /// <summary>
        /// (ブール型)対象有無→(文字列)XMLの文字列
        /// </summary>
        /// <param name="bChk">ブール型</param>
        /// <returns>文字列</returns>
        public static string ConvToChkVal(bool bChk)
        {
            if (bChk) return Define.strChkVal_ON;
            else return Define.strChkVal_OFF;
        }

        /// <summary>
        /// (文字列)XMLの文字列→(ブール型)デフォルトかどうか
        /// </summary>
        /// <param name="strDefault">文字列</param>
        /// <returns>ブール型</returns>
        public static bool ConvToDefault(string strDefault)
        {
            // Same rule as ConvToChkVal: only the exact ON mark counts as default.
            return strDefault == Define.strDefault_ON;
        }

        /// <summary>
        /// (ブール型)デフォルトかどうか→(文字列)XMLの文字列
        /// </summary>
        /// <param name="bDefault">ブール型</param>
        /// <returns>文字列</returns>
        public static string ConvToDefault(bool bDefault)
        {
            if (bDefault) return Define.strDefault_ON;
            else return Define.strDefault_OFF;
        }
        
        /// <summary>
        /// (文字列)XMLの文字列→(列挙型)種別
        /// </summary>
        /// <param name="strCategory">文字列</param>
        /// <returns>列挙型</returns>
        public static CATEGORY ConvToCategory(string strCategory)
        {
            // Round-trips with ConvToCategory(CATEGORY), so Lbl becomes its label and back again.
            // An unknown or null label goes to default and becomes Lnk instead of failing, so a
            // mistyped label entry is read as a hyperlink.
            switch (strCategory)
            {
                case Define.Category.strLnk:
                    return CATEGORY.Lnk;
                case Define.Category.strLbl:
                    return CATEGORY.Lbl;
                default: // 該当なしの場合
                    return CATEGORY.Lnk;
            }

        }

        /// <summary>
        /// (列挙型)種別→(文字列)XMLの文字列
        /// </summary>
        /// <param name="category">列挙型</param>
        /// <returns>文字列</returns>
        public static string ConvToCategory(CATEGORY category)
        {
            // Only the two members have labels; any other cast value gives an empty string.
            switch (category)
            {
                case CATEGORY.Lnk:
                    return Define.Category.strLnk;
                case CATEGORY.Lbl:
                    return Define.Category.strLbl;
                default: // 該当なしの場合
                    return "";
            }
        }

        /// <summary>
        /// (文字列)Navisworks端末ローカルに保存できる定義ファイルの種別の内部名→(列挙型)種別
        /// </summary>
        /// <param name="strInternalName">文字列</param>
        /// <returns>列挙型</returns>
        public static CATEGORY ConvToCategoryInternalName(string strInternalName)
        {
            // Same fallback as ConvToCategory: an unrecognised internal name is treated as Lnk.
            switch (strInternalName)
            {
                case Define.CategoryInternalName.strLnk:
                    return CATEGORY.Lnk;
                case Define.CategoryInternalName.strLbl:
                    return CATEGORY.Lbl;
                default: // 該当なしの場合
                    return CATEGORY.Lnk;
            }

        }

        /// <summary>
        /// (列挙型)種別→(文字列)Navisworks端末ローカルに保存できる定義ファイルの種別の内部名
        /// </summary>
        /// <param name="category">列挙型</param>
        /// <param name="strUserName">文字列</param>
        /// <param name="strInternalName">文字列</param>
        public static void ConvToCategoryInternalName(CATEGORY category, out string strUserName, out string strInternalName)
        {
            // Both out values are set first so that every path assigns them, as C# requires; a
            // category outside the two members returns with both left empty.
            strUserName = "";
            strInternalName = "";

            switch (category)
            {
                case CATEGORY.Lnk:
                    strUserName = Define.Category.strLnk;
                    strInternalName = Define.CategoryInternalName.strLnk;
                    return;
                case CATEGORY.Lbl:
                    strUserName = Define.Category.strLbl;
                    strInternalName = Define.CategoryInternalName.strLbl;
                    return;
            }
        }

        /// <summary>
        /// (列挙型)種別→(文字列)Navisworks端末ローカルに保存できる定義ファイルの種別の内部名（呼出用）
        /// </summary>
        /// <param name="category">列挙型</param>
        /// <returns>文字列</returns>
        public static string ConvToCategoryInternalName(CATEGORY category)
        {
            // Discards the display label and returns only the internal name, e.g. Lbl gives
            // Define.CategoryInternalName.strLbl.
            ConvToCategoryInternalName(category, out string _, out string strInternalName);
            return strInternalName;
        }
    }
}
