/*
 * Shows the candidate names as a checkbox list. When the delete button closes the dialog with OK,
 * the checked names are exposed through SelLinkNames; cancelling leaves that list empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    /// <summary>
    /// 削除対象の名前（ハイパーリンク名など）を選択する画面
    /// </summary>
    public partial class FormClearLink : Form
    {
        #region プロパティ
        /// <summary>
        /// 選択された名前のリスト（OK時のみ値あり）
        /// </summary>
        public List<string> SelLinkNames { get; private set; } = new List<string>();
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="allLinkNames">選択候補の名前のリスト</param>
        public FormClearLink(List<string> allLinkNames)
        {
            InitializeComponent();
            this.Text += Common.PubDefine.NWVer_FormTitle;
            // Names are added as objects in the order given, and SelLinkNames later turns them
            // back into strings with ToString.
            clb_LinkName.Items.AddRange(allLinkNames.Cast<object>().ToArray());
        }
        #endregion

        #region イベント処理
        /// <summary>
        /// 削除ボタン押下処理
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            if (clb_LinkName.CheckedItems.Count < 1)
            {
                Common.ShowErrMsg("削除する項目が選択されていません。", this, "エラー");
                // The designer already gives the OK button a DialogResult of OK, so with nothing
                // checked the result is reset to None to keep the dialog open; an OK result
                // therefore always carries at least one name.
                this.DialogResult = DialogResult.None;
                return;
            }
            SelLinkNames = clb_LinkName.CheckedItems.Cast<object>().Select(o => o.ToString()).ToList();
        }
        #endregion
    }
}
