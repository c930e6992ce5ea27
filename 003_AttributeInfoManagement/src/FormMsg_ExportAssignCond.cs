/*
 * Confirmation dialog whose buttons carry DialogResult values set in the designer, so a click
 * closes it and the caller reads OK, Abort or Cancel from ShowDialog. Escape maps to the back
 * button, and the Load handler fixes the window size.
 */
using System;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 属性付与条件ファイル出力確認メッセージボックスクラス
    /// </summary>
    /// <remarks>
    /// 属性付与条件が設定されたグループがない時に、出力してよいか確認する。
    /// DialogResult：OK＝出力する、Abort＝出力せずに属性付与条件設定画面を閉じる、それ以外＝設定画面に戻る
    /// </remarks>
    public partial class FormMsg_ExportAssignCond : Form
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormMsg_ExportAssignCond()
        {
            InitializeComponent();
        }

        #region イベント
        private void FormMsg_ExportAssignCond_Load(object sender, EventArgs e)
        {
            //最大値、最小値
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
        #endregion
    }
}
