/*
 * Shows a caption, a progress bar and a "value / maximum" counter for a long task. The caller sets
 * the caption through PrgAction, calls InitPrgVal to reset the range, then calls UpdatePrgVal or
 * the awaitable Tsk_UpdatePrgVal once per item, and finally CloseForm. Every change calls Refresh
 * so the window repaints at once, even while the caller's loop keeps the UI thread busy.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    /// <summary>
    /// 処理状況表示画面（モードレス）
    /// </summary>
    public partial class FormProgress : Form
    {
        #region プロパティ
        /// <summary>
        /// 実行中の処理の文言
        /// </summary>
        public string PrgAction
        {
            set
            {
                txt_Action.Text = value;
                Refresh();
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormProgress()
        {
            InitializeComponent();
        }
        #endregion

        #region 外部メソッド
        /// <summary> 現在状況の表示範囲を初期化 </summary>
        public void InitPrgVal()
        {
            // The default maximum of 1 means a single update fills the bar and shows "1 / 1".
            InitPrgVal(1);
        }

        /// <summary> 現在状況の表示範囲を初期化 </summary>
        /// <param name="nPrgMax">表示範囲最大値</param>
        public void InitPrgVal(int nPrgMax)
        {
            // Value goes back to 0 first, so a reused form starts each run from zero.
            prg.Value = 0;
            // Negative maximums are clamped to 0, because the bar rejects them: InitPrgVal(-3)
            // shows "0 / 0".
            prg.Maximum = Math.Max(nPrgMax, 0);
            txt_Count.Text = "0 / " + prg.Maximum.ToString();
            Refresh();
        }

        /// <summary> 現在状況をアップデート（最大数に達した後は最大数のまま） </summary>
        public void UpdatePrgVal()
        {
            // Value stops at Maximum. With Maximum 3, a fourth call still shows "3 / 3".
            if (prg.Value < prg.Maximum)
            {
                prg.Value++;
            }
            txt_Count.Text = prg.Value.ToString() + " / " + prg.Maximum.ToString();
            Refresh();
        }

        /// <summary> 現在状況をアップデートし、画面の処理を一旦進める </summary>
        public async Task Tsk_UpdatePrgVal()
        {
            UpdatePrgVal();
            // The short delay yields to the message loop, so pending paint and input messages are
            // handled before the caller continues.
            await Task.Delay(1);
        }

        /// <summary> 画面を閉じる </summary>
        /// <param name="bActivateOwner">true：閉じた後に親画面をアクティブにする</param>
        public void CloseForm(bool bActivateOwner = false)
        {
            // Owner is read before Close, so the reference is still available after the form has
            // closed.
            Form owner = Owner;
            Close();
            if (bActivateOwner && owner != null && !owner.IsDisposed)
            {
                owner.Activate();
            }
        }
        #endregion
    }
}
