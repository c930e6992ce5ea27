/*
 * Shows a small fixed-size window with a task caption, a progress bar and an "n / max" counter
 * while long work runs on the same thread. The caller sets PrgAction, calls InitPrgValue with the
 * step count, calls UpdatePrgValue once per step and finishes with CloseForm. Each update repaints
 * at once with Refresh, because the caller's loop keeps normal painting from running. The window
 * is placed either in the constructor, against the Civil 3D main window, or in Load, against the
 * owner form.
 */
using System;
using System.Windows.Forms;
using Acap = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AttributeInfoManagement
{
    /// <summary>
    /// 処理状況（プログレスバー）表示フォーム
    /// </summary>
    /// <remarks>
    /// Excelファイルの読み込み・出力などの処理中に、処理内容と進捗を表示する。
    /// 処理側はUpdatePrgValueの戻り値を見ないため、中止の受付はない。
    /// </remarks>
    public partial class FormProgress : Form
    {
        #region プロパティ
        /// <summary>
        /// Civil 3Dメインウィンドウの中央に表示するか
        /// </summary>
        private bool bIsCenterOnC3DWin { get; } = false;

        /// <summary>
        /// 現在の処理内容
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
        /// <param name="bIsCenterOnC3DWin">true：Civil 3Dメインウィンドウの中央に表示（コマンドから表示する場合）、
        /// false：Showに渡したオーナーフォームの中央に表示</param>
        public FormProgress(bool bIsCenterOnC3DWin)
        {
            InitializeComponent();

            this.bIsCenterOnC3DWin = bIsCenterOnC3DWin;
            if (bIsCenterOnC3DWin)
            {
                // 親ウィンドウ中央に配置（FormProgress_CreateDefsと同じ計算）
                var main_wnd = Acap.MainWindow;
                // Manual start position makes the window keep this Location instead of the
                // designer's CenterScreen. The main window's device-independent position and size
                // are scaled to pixels; for X 100, width 1000, scale 1.5 and form width 366, the
                // left edge is 150 + (1500 - 366) / 2 = 717.
                StartPosition = FormStartPosition.Manual;
                Location = new System.Drawing.Point(
                    (int)(main_wnd.DeviceIndependentLocation.X * Common.PubDefine.DpiScale + (main_wnd.DeviceIndependentSize.Width * Common.PubDefine.DpiScale - Width) / 2),
                    (int)(main_wnd.DeviceIndependentLocation.Y * Common.PubDefine.DpiScale + (main_wnd.DeviceIndependentSize.Height * Common.PubDefine.DpiScale - Height) / 2));
            }
            // Starts with a one-step range so the counter reads "0 / 1" before the caller sets its
            // own range.
            InitPrgValue();
        }
        #endregion

        #region 外部メソッド
        /// <summary> 現在状況の表示範囲を初期化 </summary>
        public void InitPrgValue()
        {
            InitPrgValue(1);
        }

        /// <summary> 現在状況の表示範囲を初期化 </summary>
        /// <param name="nPrgMax">表示範囲最大値</param>
        public void InitPrgValue(int nPrgMax)
        {
            prg.Value = 0;
            prg.Maximum = nPrgMax;
            txt_Count.Text = @"0 / " + nPrgMax.ToString();
            Refresh();
        }

        /// <summary> 現在状況をアップデート </summary>
        /// <remarks>最大値に達した後の呼び出しでは最大値のまま表示する</remarks>
        public void UpdatePrgValue()
        {
            // コントロールの更新
            Application.DoEvents();

            // Value is capped at Maximum, so extra calls leave the bar full; with Maximum 3, a
            // fourth call still shows "3 / 3". The DoEvents call above lets the window handle
            // pending messages before the bar moves.
            if (prg.Value < prg.Maximum)
            {
                prg.Value++;
            }
            txt_Count.Text = prg.Value + @" / " + prg.Maximum;

            Refresh();
        }

        /// <summary>
        /// フォームを閉じて破棄する（表示していない場合も破棄する）
        /// </summary>
        public void CloseForm()
        {
            Close();
            // Dispose follows Close so the form is released even if it was never shown.
            Dispose();
        }
        #endregion

        #region イベント
        /// <summary>
        /// オーナーフォームの中央に配置、サイズ固定
        /// </summary>
        private void FormProgress_Load(object sender, EventArgs e)
        {
            if (!bIsCenterOnC3DWin && Owner != null)
            {
                Location = new System.Drawing.Point(
                    Owner.Left + (Owner.Width - Width) / 2,
                    Owner.Top + (Owner.Height - Height) / 2);
            }

            // Setting the minimum and maximum size to the current size, together with the fixed
            // border, stops the user from resizing the window.
            MaximumSize = Size;
            MinimumSize = Size;
            FormBorderStyle = FormBorderStyle.FixedSingle;
        }
        #endregion
    }
}
