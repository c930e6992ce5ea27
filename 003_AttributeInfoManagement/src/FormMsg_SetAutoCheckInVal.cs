/*
 * Asks the user for one of three choices and exposes it through Result, which the caller reads
 * after the dialog closes. Each button's Click handler sets Result, and its designer-set
 * DialogResult then closes the form. Result starts as SetPreVal, so closing without any button
 * keeps that choice.
 */
using System;
using System.Windows.Forms;

// 初回起動時のライセンス自動取得機能設定のダイアログ
// （Navisworksプラグイン側のプロジェクトでも同じファイルをビルドするため、他のクラスに依存しない）
namespace AttributeInfoManagement
{
    /// <summary>
    /// ライセンス自動取得機能設定メッセージボックスクラス
    /// </summary>
    public partial class FormMsg_SetAutoCheckInVal : Form
    {
        /// <summary>
        /// 選択結果
        /// </summary>
        public enum RESULT
        {
            /// <summary>
            /// ライセンス自動取得機能をONにする
            /// </summary>
            ON,
            /// <summary>
            /// ライセンス自動取得機能をOFFにする
            /// </summary>
            OFF,
            /// <summary>
            /// 前回の設定値を使用する（閉じるボタンで閉じた場合も含む）
            /// </summary>
            SetPreVal
        }

        /// <summary>
        /// 選択結果を取得
        /// </summary>
        public RESULT Result { get; private set; } = RESULT.SetPreVal;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormMsg_SetAutoCheckInVal()
        {
            InitializeComponent();
        }

        #region イベント
        /// <summary>
        /// ＯＮボタンクリック
        /// </summary>
        private void btn_ON_Click(object sender, EventArgs e)
        {
            // Both ON and OFF return DialogResult.OK, so callers must read Result rather than the
            // dialog result to tell them apart.
            Result = RESULT.ON;
        }

        /// <summary>
        /// ＯＦＦボタンクリック
        /// </summary>
        private void btn_OFF_Click(object sender, EventArgs e)
        {
            Result = RESULT.OFF;
        }

        /// <summary>
        /// 前回の設定値を使用ボタンクリック
        /// </summary>
        private void btn_PreVal_Click(object sender, EventArgs e)
        {
            Result = RESULT.SetPreVal;
        }

        /// <summary>
        /// Pinning the maximum and minimum size to the current size, together with a fixed border,
        /// stops the dialog from being resized.
        /// </summary>
        private void FormMsg_SetAutoCheckInVal_Load(object sender, EventArgs e)
        {
            //最大値、最小値
            this.MaximumSize = this.Size;
            this.MinimumSize = this.Size;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }
        #endregion
    }
}
