/*
 * Keeps the form's shared constants (control name prefixes, header colours, the hyperlink
 * category, TimeLiner column headers and appearance defaults) alongside three small helpers for
 * the tab control. The helpers select the first tab, take the grid named with the grid prefix plus
 * "1" from whichever tab is selected, and repaint the form. Dgv follows the selected tab, so set
 * it again after the selection changes.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Timeliner;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    public partial class FormExtendedDataLst : Form
    {
        /// <summary>
        /// 定数宣言クラス
        /// </summary>
        private static class Define
        {
            #region プロパティ

            /// <summary>
            /// Being static, this list is shared by every instance of the form and stays null until
            /// something assigns it.
            /// </summary>
            public static List<FormSelectObjInfoLst> FormInstance { get; set; }

            #endregion プロパティ

            #region フィールド変数

            /// <summary>
            /// Tab and grid names are built by adding a number to these prefixes, for example "dgv"
            /// plus "1" gives "dgv1".
            /// </summary>
            public const string strTbpName_Ini = "tbp";
            public const string strDgvName_Ini = "dgv";
            /// <summary>
            /// ハイパーリンク列のカテゴリ名
            /// </summary>
            public const string strCategoryName_HyperLink = "LcOaExURLAttribute";
            public const string strAppearanceName = "Ark-Civilデフォルト";
            public const double dTrans = 0.9;
            /// <summary>
            /// Headers are yellow when the column has a colour index, white when it does not, and
            /// light sky blue when selected.
            /// </summary>
            public static System.Drawing.Color HeaderClr_HasClrIdx { get; } = System.Drawing.Color.Yellow;
            public static System.Drawing.Color HeaderClr_NotHasClrIdx { get; } = System.Drawing.Color.White;
            public static System.Drawing.Color HeaderClr_Selected { get; } = System.Drawing.Color.LightSkyBlue;
            public static Autodesk.Navisworks.Api.Color AppearanceClr { get; } = Autodesk.Navisworks.Api.Color.Blue;

            public static SimulationAppearanceMode DefaultAppearanceMode { get; } = SimulationAppearanceMode.NotAttached;
            /// <summary>
            /// TimeLiner表示（TimeLinerId対応 TimeLinerTask.TimelinerPropertyのName）
            /// </summary>
            public static class TLColName
            {
                public const string strTskName = "タスク名";
                public const string strPlannedStart = "計画開始日";
                public const string strPlannedEnd = "計画終了日";
                public const string strTskType = "タスクタイプ";
                public const string strActualStart = "実際の開始日";
                public const string strActualEnd = "実際の終了日";
            }


            #endregion フィールド変数
        }

        /// <summary>
        /// TabControlのインデックス設定
        /// </summary>
        private void SetTbcSelectedIndex()
        {
            // xmlファイルで定義した表示順かつ子ツリーを持つ最上階層のコントロールが先頭になるように設定
            tbc_Main.SelectedIndex = 0;
        }

        /// <summary>
        /// 選択中のDataGridViewを設定
        /// </summary>
        private void SetSelectedDataGridView()
        {
            // 選択中のタブコントロールのコントロールコレクションから「dgv1」のTextを持つコントロールを抽出
            Dgv = tbc_Main.SelectedTab.Controls[Define.strDgvName_Ini + "1"] as DataGridView_Ex;
        }

        /// <summary>
        /// 画面再描画処理
        /// </summary>
        private void ClearDataGridView()
        {
            #region 追記　2024/05/16 オブジェクトリスト対応
            // Refresh invalidates the form and its child controls and repaints them at once; the
            // grid's rows are not removed here.
            this.Refresh();
            #endregion 追記　2024/05/16 オブジェクトリスト対応
        }
    }
}
