/*
 * Small modal dialog that shows the current automatic-license setting in one checkbox. The
 * constructor seeds the checkbox, the designer's OK and Cancel buttons set DialogResult, and the
 * caller reads AutoLicCheckIn after ShowDialog returns.
 */
using System;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    public partial class FormToggleAutoLicCheckIn : Form
    {
        /// <summary>
        /// ライセンス自動取得をするかどうか
        /// </summary>
        public bool AutoLicCheckIn
        {
            // Reads the checkbox live, so it reflects the user's clicks even after Cancel; the
            // caller must check DialogResult before trusting it.
            get { return chk_ON.Checked; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="bAutoCheckIn">ライセンス自動取得をするかどうか</param>
        public FormToggleAutoLicCheckIn(bool bAutoCheckIn)
        {
            InitializeComponent();
            this.chk_ON.Checked = bAutoCheckIn;
            // Appends the version suffix from Common.PubDefine to the designer title.
            this.Text += Common.PubDefine.NWVer_FormTitle;
        }

        /// <summary>
        /// OKボタン押下処理
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void btn_OK_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// この画面のフォームロード時処理
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void FormToggleAutoLicCheckIn_Load(object sender, EventArgs e)
        {
            // Pins the maximum and minimum size to the size at load and fixes the border, so the
            // dialog cannot be resized.
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
    }
}
