/*
 * Holds one diagnostic entry: the input screen the user should correct, the file and location it
 * concerns, the message text, and flags that control output order. LogMethod groups these entries
 * by FileType, sorts them by the location fields and ConfirmatKey, and prints the screen through
 * CorrectFormName.
 */
namespace AttributeInfoManagement
{
    /// <summary>
    /// ログ情報を保持するクラス
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Input screen a diagnostic points the user to. None prints as "***", gets no screen hint
        /// from LogMethod.AddCorrectFormToErrMsg, and is not redirected by GetLstLogs during
        /// re-assignment.
        /// </summary>
        public enum CORRECT_FORM
        {
            CreateCtrl,
            MngAttrTypeInfo,
            AssignCondSetting,
            AttrInfoViewer,
            None
        }
        private static class StrCorrectForm
        {
            public const string strCreateCtrl = "コントロールファイルの作成・修正画面";
            public const string strMngAttrTypeInfo = "属性種別情報の管理・詳細設定画面";
            public const string strAssignCondSetting = "属性付与条件設定画面";
            public const string strAttrInfoViewer = "属性管理機能";
            public const string strNone = "***";
        }
        /// <summary>
        /// 修正を行った入力画面を取得するメソッド
        /// </summary>
        public static string GetCorrectFormName_AddErrMsg(CORRECT_FORM correctForm)
        {
            // Text that LogMethod.AddCorrectFormToErrMsg appends to messages. It matches
            // CorrectFormName except for CreateCtrl, which here reads 機能 instead of 画面.
            switch (correctForm)
            {
                case CORRECT_FORM.CreateCtrl:
                    return "コントロールファイルの作成・修正機能";

                case CORRECT_FORM.MngAttrTypeInfo:
                    return "属性種別情報の管理・詳細設定画面";

                case CORRECT_FORM.AssignCondSetting:
                    return "属性付与条件設定画面";

                case CORRECT_FORM.AttrInfoViewer:
                    return "属性管理機能";

                default:
                    return "***";
            }
        }
        /// <summary>
        /// 修正を行った入力画面を取得するメソッド
        /// </summary>
        public string CorrectFormName
        {
            get
            {
                // Label that LogMethod.CreateLogLine writes after [入力画面]; None and any value
                // outside the enum give "***".
                switch (CorrectForm)
                {
                    case CORRECT_FORM.CreateCtrl:
                        return "コントロールファイルの作成・修正画面";

                    case CORRECT_FORM.MngAttrTypeInfo:
                        return "属性種別情報の管理・詳細設定画面";

                    case CORRECT_FORM.AssignCondSetting:
                        return "属性付与条件設定画面";

                    case CORRECT_FORM.AttrInfoViewer:
                        return "属性管理機能";

                    default:
                        return "***";
                }
            }
        }
        /// <summary>
        /// 修正を行った入力画面を取得および設定するプロパティ
        /// </summary>
        public CORRECT_FORM CorrectForm { get; set; } = CORRECT_FORM.None;

        /// <summary>
        /// Picks the group an entry lands in within LogMethod.GetLstLogs. There, for Ctrl,
        /// AssignCond and KeyLst, FileName is replaced by the name from the caller's path, and None
        /// goes to the trailing catch-all group.
        /// </summary>
        public enum FILE_TYPE
        {
            Ctrl,
            AssignCond,
            ProSetDef,
            AttrInfo,
            KeyLst,
            InfoExport,
            None
        }
        /// <summary>
        /// ファイル名称を取得および設定するプロパティ
        /// </summary>
        public string FileName { get; set; } = "";

        /// <summary>
        /// ファイル種別を取得および設定するプロパティ
        /// </summary>
        public FILE_TYPE FileType { get; set; } = FILE_TYPE.None;

        /// <summary>
        /// シート名を取得および設定するプロパティ
        /// </summary>
        public string SheetName { get; set; } = "";

        /// <summary>
        /// 行番号を取得および設定するプロパティ
        /// </summary>
        public int RowNum { get; set; } = 0;

        /// <summary>
        /// 列番号を取得および設定するプロパティ
        /// </summary>
        public int ColNum { get; set; } = 0;

        /// <summary>
        /// 属性情報ファイル名を取得および設定するプロパティ
        /// </summary>
        public string InfoFileName { get; set; } = "";

        /// <summary>
        /// 属性情報ヘッダ（=テーブル名）を取得および設定するプロパティ
        /// </summary>
        public string InfoHeader { get; set; } = "";

        /// <summary>
        /// 属性種別を取得および設定するプロパティ
        /// </summary>
        public string AttrType { get; set; } = "";

        /// <summary>
        /// 属性名を取得および設定するプロパティ
        /// </summary>
        public string AttrName { get; set; } = "";

        /// <summary>
        /// エラーコメントを取得および設定するプロパティ
        /// </summary>
        public string ErrMsg { get; set; } = "";

        /// <summary>
        /// エラー有無（＝コマンド継続可能性）を取得および設定するプロパティ
        /// </summary>
        public bool ReturnErr { get; set; } = false;

        /// <summary>
        /// 優先度を入れるための番号（エラーメッセージ、ファイルごと等）を取得および設定するプロパティ
        /// </summary>
        public int ConfirmatKey { get; set; } = 2;

        /// <summary>
        /// 優先度の番号（ConfirmatKey）：確認ファイルの修正内容は、同じファイルの他のログ（既定値 2）より先に出力する
        /// </summary>
        public enum CONFIRMAT_KEY
        {
            /// <summary>
            /// OutputLog sorts by FileName first and ConfirmatKey second. So a key-1 entry comes
            /// before every key-2 entry of the same file regardless of its sheet, row or column,
            /// but after entries of any file whose name sorts earlier.
            /// </summary>
            ConfirmationFileChange = 1
        }
    }
}
