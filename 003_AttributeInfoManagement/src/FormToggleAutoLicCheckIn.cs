/*
 * Shows a small modal dialog with one checkbox that turns automatic license acquisition at host
 * startup on or off. The caller passes the current setting to the constructor and reads the new
 * value from AutoLicCheckIn after the dialog closes.
 */
using System;
using System.Windows.Forms;

//ライセンス自動取得機能入出力のダイアログ
namespace AttributeInfoManagement
{
    /// <summary>
    /// ライセンス自動設定ダイアログボックスクラス
    /// </summary>
    public partial class FormToggleAutoLicCheckIn : Form
    {
        /// <summary>
        /// チェック状態を取得
        /// </summary>
        public bool AutoLicCheckIn
        {
            // Reads the checkbox directly, so it returns whatever the user left ticked even after
            // Cancel; the caller must check DialogResult before using it.
            get { return this.chk_ON.Checked; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormToggleAutoLicCheckIn(bool bAutoCheckIn)
        {
            InitializeComponent();

            this.chk_ON.Checked = bAutoCheckIn;
            // Appends the version suffix from Common.PubDefine to the designer's title.
            this.Text = this.Text + Common.PubDefine.C3DVer_FormTitle;
        }

        #region イベント
        /// <summary>
        /// ＯＫボタンクリック
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
        }

        private void FormToggleAutoLicCheckIn_Load(object sender, EventArgs e)
        {
            //最大値、最小値
            this.MaximumSize = this.Size;
            // Setting both limits to the size at load, together with a fixed single border, stops
            // the user from resizing the dialog.
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
        #endregion
    }
}
