/*
 * Modeless wait notice placed over its caller; the caller sets PrgAction while it keeps the UI
 * thread busy building the next screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 属性付与条件設定画面の表示準備中メッセージクラス
    /// </summary>
    /// <remarks>
    /// 属性付与条件設定画面の作成中（コンストラクタ実行中）にモードレスで表示し、
    /// 設定画面の表示時・終了時に閉じられる。
    /// </remarks>
    public partial class FormMsg_ShowFormSetConds : Form
    {
        /// <summary>
        /// 現在の処理内容
        /// </summary>
        public string PrgAction
        {
            set
            {
                txt_Action.Text = value;
                // Refresh repaints at once, because a busy UI thread would not process the paint
                // message before the next update.
                Refresh();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pOwnerLocation">呼出し元画面の位置</param>
        /// <param name="ownerSize">呼出し元画面のサイズ</param>
        public FormMsg_ShowFormSetConds(Point pOwnerLocation, Size ownerSize)
        {
            InitializeComponent();

            // 呼出し元画面の中央に配置
            StartPosition = FormStartPosition.Manual;
            // Centers by this form's outer Width and Height with integer division: an owner at
            // (100,50) sized 800x600 and a 400x130 form give (300,285).
            Location = new Point(
                pOwnerLocation.X + (ownerSize.Width - Width) / 2,
                pOwnerLocation.Y + (ownerSize.Height - Height) / 2);
        }

        #region イベント
        private void FormMsg_ShowFormSetConds_Load(object sender, EventArgs e)
        {
            //最大値、最小値
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
        #endregion
    }
}
