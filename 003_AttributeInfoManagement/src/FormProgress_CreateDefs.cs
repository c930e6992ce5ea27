/*
 * A progress window for a multi-step run. The constructor fills two DataTables bound to the two
 * grids: one lists the groups, and one lists the steps picked from the flags it receives. Callers
 * then mark the current group and step with NowGrp and NowAction, and drive the bar with
 * InitPrgValue followed by repeated UpdatePrgValue or UpdateCompletedNum calls. Those update
 * methods pump the message loop so the Cancel button or the Escape key can raise the Cancel flag,
 * and they report it by returning false; the caller must check that result to stop. Closing shows
 * a final message in place of the bar and stops the cursor timer.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using DataTableExtensions = System.Data.DataTableExtensions;
using Acap = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AttributeInfoManagement
{
    public partial class FormProgress_CreateDefs : Form
    {
        #region 定義
        private static class Define
        {
            /// <summary>
            /// Written into the first column of the current row; every other row holds strNotNow.
            /// </summary>
            public const string strNow = "→";
            public const string strNotNow = "";

            /// <summary>
            /// Step names shown in the step grid; ConvAction maps each ACTION member to one of
            /// these.
            /// </summary>
            public static class Action
            {
                public const string strImportCondFile = "属性付与条件ファイルの読み込み";
                public const string strImportInfoAndDefFile = "属性情報ファイル・プロパティセット定義ファイルの読み込み";
                public const string strConvData = "Excelファイルデータの変換";
                public const string strDeleteDefs = "既存プロパティセット定義の削除";
                public const string strCreateLstDef = "新規キーリスト定義の作成";
                public const string strCreateInfoDefs = "新規プロパティセット定義の作成";
                public const string strAddLstProSet = "キーリストプロパティセットのオブジェクトへの付与";
                public const string strAddLstProSetAndSetVals = "キーリストプロパティセットのオブジェクトへの付与・値設定";
                public const string strAddInfoProSets = "プロパティセットのオブジェクトへの付与";
                public const string strAddInfoProSetsAndSetVals = "プロパティセットのオブジェクトへの付与・値設定";
                public const string strImportKeyLstFile = "キーリストファイルの読み込み";
                public const string strSetLstProVals = "キーリストプロパティセットへの属性情報付与";
                public const string strSetInfoProVals = "プロパティセットへの属性情報付与";
                public const string strImportConfirmationFile = "確認ファイルの読み込み";
            }
        }

        /// <summary>
        /// Each member's integer value is stored in the hidden flag column, and NowAction(ACTION)
        /// finds its row by that number, so a member must have been added by the constructor or
        /// First throws InvalidOperationException.
        /// </summary>
        public enum ACTION
        {
            ImportCondFile,
            ImportInfoAndDefFile,
            ConvData,
            DeleteDefs,
            CreateLstDef,
            CreateInfoDefs,
            AddLstProSet,
            AddLstProSetAndSetVals,
            AddInfoProSets,
            AddInfoProSetsAndSetVals,
            ImportKeyLstFile,
            SetLstProVals,
            SetInfoProVals,
            strImportConfirmationFile
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// Set by the Cancel button or Escape and never cleared here; once set, both update methods
        /// return false.
        /// </summary>
        private bool Cancel { get; set; } = false;

        /// <summary>
        /// Get-only, so it is assigned only in the constructor; its columns mirror dgv_Grp's column
        /// names.
        /// </summary>
        private DataTable Dt_Grp { get; } = null;

        private DataTable Dt_Action { get; } = null;

        /// <summary>
        /// Groups listed here keep normal text in Load; any other group row is drawn gray.
        /// </summary>
        private List<string> TargetGrps { get; } = null;

        private bool bIsVisible_CompletedNum;
        /// <summary>
        /// Setting true resets the counter to 0 and refreshes the label through UpdateCompletedNum,
        /// which itself pre-increments the counter; if Cancel is already set, that call returns
        /// before touching the counter.
        /// </summary>
        public bool IsVisible_CompletedNum
        {
            get
            {
                return bIsVisible_CompletedNum;
            }
            set
            {
                bIsVisible_CompletedNum = value;
                if (bIsVisible_CompletedNum)
                {
                    CompletedNum = 0;
                    UpdateCompletedNum();
                }
            }
        }
        private int CompletedNum { get; set; } = 0;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// verification picks the step list and ignores selAction; otherwise the six base steps are
        /// listed, and with Action.All further attach steps are added, chosen by bIsReasgData.
        /// </summary>
        public FormProgress_CreateDefs(List<string> strGrps, List<string> strTargetGrps, FormCreateProSetDefs.Action selAction, bool bIsReasgData, Autodesk.AutoCAD.Windows.Window civilWin,bool verification = false) : base()
        {
            InitializeComponent();

            this.TargetGrps = strTargetGrps;

            // 処理特定フォーム初期化
            this.Dt_Grp = new DataTable();
            // Column names equal the grid columns' DataPropertyName values, which is what binds
            // each grid column to its table column.
            AddColToDt(this.Dt_Grp, this.dgv_Grp);
            {
                this.Dt_Grp.CaseSensitive = true; // テーブルの大文字小文字を区別するように設定
            }
            foreach (var strGrp in strGrps)
            {
                // The empty first value leaves the group unmarked until NowGrp is called.
                this.Dt_Grp.Rows.Add("", strGrp);
            }
            this.dgv_Grp.DataSource = this.Dt_Grp;
            this.dgv_Grp.AutoGenerateColumns = false;
            this.dgv_Grp.ChangeLastColWidth();

            // 処理状況フォーム初期化
            this.Dt_Action = new DataTable();
            AddColToDt(this.Dt_Action, this.dgv_Action);

            this.Dt_Action.CaseSensitive = true; // テーブルの大文字小文字を区別するように設定

            // Row counts: verification gives 9 steps; otherwise 6, becoming 11 with All and no
            // reassignment, or 8 with All and reassignment.
            if (!verification)
            {
                // テーブルへ入力
                foreach (var action in new[]
                {
                    ACTION.ImportCondFile,
                    ACTION.ImportInfoAndDefFile,
                    ACTION.ConvData,
		            ACTION.DeleteDefs,
                    ACTION.CreateLstDef,
                    ACTION.CreateInfoDefs,
                })
                {
                    AddRowToDtAction(action);
                }

            }
            else
            {
                foreach (var action in new[]
                {
					ACTION.strImportConfirmationFile,
					ACTION.ConvData,
                    ACTION.DeleteDefs,
                    ACTION.CreateLstDef,
                    ACTION.CreateInfoDefs,
                    ACTION.AddLstProSet,
                    ACTION.AddInfoProSets,
                    ACTION.SetLstProVals,
                    ACTION.SetInfoProVals
                })
                {
                    AddRowToDtAction(action);
                }

            }
            

            if (selAction == FormCreateProSetDefs.Action.All&& !verification)
            {
                if (!bIsReasgData)
                {
                    foreach (var action in new[]
                    {
                    ACTION.AddLstProSet,
                    ACTION.AddInfoProSets,
                    ACTION.ImportKeyLstFile,
                    ACTION.SetLstProVals,
                    ACTION.SetInfoProVals,
                    })
                    {
                        AddRowToDtAction(action);
                    }
                }
                else
                {
                    foreach (var action in new[]
                    {
                        ACTION.AddLstProSetAndSetVals,
                        ACTION.AddInfoProSetsAndSetVals,
                    })
                    {
                        AddRowToDtAction(action);
                    }
                }
            }
            this.dgv_Action.DataSource = this.Dt_Action;
            this.dgv_Action.AutoGenerateColumns = false;
            this.dgv_Action.ChangeLastColWidth();

            // 親ウィンドウ中央に配置
            var main_wnd = Acap.MainWindow;
            {
                // The main window's device-independent position and size are multiplied by
                // DpiScale, then half the leftover space is added, e.g. X 100, width 1000, scale
                // 1.5, form width 362: 150 + (1500 − 362) / 2 = 719.
                Location = new System.Drawing.Point(
                (int)(main_wnd.DeviceIndependentLocation.X * Common.PubDefine.DpiScale + (main_wnd.DeviceIndependentSize.Width * Common.PubDefine.DpiScale - Width) / 2),
                (int)(main_wnd.DeviceIndependentLocation.Y * Common.PubDefine.DpiScale + (main_wnd.DeviceIndependentSize.Height * Common.PubDefine.DpiScale - Height) / 2));
            }

			Cursor = Cursors.Default;
        }
		#endregion

		#region 内部メソッド
		/// <summary>
		/// Columns added by name alone are string-typed, so every value stored later, including the
		/// integer flag, is kept as text.
		/// </summary>
		private void AddColToDt(DataTable dt, DataGridView dgv)
        {
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                dt.Columns.Add(col.Name);
            }
        }

        private void AddRowToDtAction(ACTION action)
        {
            // Values follow dgv_Action's column order: unmarked marker, display name, then the
            // enum's integer as the flag.
            Dt_Action.Rows.Add("", ConvAction(action), (int)action);
        }

        /// <summary>
        /// The default branch is reached only by a value outside the listed members.
        /// </summary>
        private string ConvAction(ACTION action)
        {
            switch (action)
            {
                case ACTION.ImportCondFile: return Define.Action.strImportCondFile;
                case ACTION.ImportInfoAndDefFile: return Define.Action.strImportInfoAndDefFile;
                case ACTION.ConvData: return Define.Action.strConvData;
                case ACTION.DeleteDefs: return Define.Action.strDeleteDefs;
                case ACTION.CreateLstDef: return Define.Action.strCreateLstDef;
                case ACTION.CreateInfoDefs: return Define.Action.strCreateInfoDefs;
                case ACTION.AddLstProSet: return Define.Action.strAddLstProSet;
                case ACTION.AddLstProSetAndSetVals: return Define.Action.strAddLstProSetAndSetVals;
                case ACTION.AddInfoProSets: return Define.Action.strAddInfoProSets;
                case ACTION.AddInfoProSetsAndSetVals: return Define.Action.strAddInfoProSetsAndSetVals;
                case ACTION.ImportKeyLstFile: return Define.Action.strImportKeyLstFile;
                case ACTION.SetLstProVals: return Define.Action.strSetLstProVals;
                case ACTION.SetInfoProVals: return Define.Action.strSetInfoProVals;
                case ACTION.strImportConfirmationFile: return Define.Action.strImportConfirmationFile;
                default: return "";
            }
        }

        private void ChangeAllNotNow_Grp()
        {
            // Select is lazy; ToList forces the assignment inside the lambda to run on every row,
            // and without it nothing would be written.
            Dt_Grp.AsEnumerable().Select(r => r[col_NowGrp.Name] = Define.strNotNow).ToList();
        }
        private void ChangeAllNotNow_Action()
        {
            Dt_Action.AsEnumerable().Select(r => r[col_NowAction.Name] = Define.strNotNow).ToList();
        }
        #endregion

        #region コントロール イベント
        public void NowGrp(string strGrp)
        {
            ChangeAllNotNow_Grp();
            // Single quotes are doubled to escape the name inside the filter expression, and
            // CaseSensitive makes the match exact; First throws if no row has that name.
            var dr = Dt_Grp.Select($"{col_Grp.Name} = '{strGrp?.Replace("'", "''")}'").First();
            dr[col_NowGrp.Name] = Define.strNow;
            // Scrolls so the marked group is the top visible row.
            dgv_Grp.FirstDisplayedScrollingRowIndex = Dt_Grp.Rows.IndexOf(dr);
            // Refresh paints at once, because the caller keeps the UI thread busy between calls.
            Refresh();
        }

        /// <summary>
        /// The panel and the text box occupy the same place and size, so exactly one of them shows.
        /// </summary>
        private void ChangeVisible_PrgCtrl(bool bVisible)
        {
            pnl_prg.Visible = bVisible;
            txt_Action.Visible = !bVisible;
        }

        /// <summary>
        /// Free-text status: hides the progress panel and clears every step marker without marking
        /// a row.
        /// </summary>
        public void NowAction(string strAction)
        {
            if (!txt_Action.Visible)
            {
                ChangeVisible_PrgCtrl(false);
            }
            ChangeAllNotNow_Action();
            txt_Action.Text = strAction;

            Refresh();
        }

        public void NowAction(ACTION action)
        {
            if (!pnl_prg.Visible)
            {
                ChangeVisible_PrgCtrl(true);
            }

            ChangeAllNotNow_Action();
            // The flag is stored as text, so the filter compares it with the quoted number, e.g.
            // ConvData matches '2'.
            var dr = Dt_Action.Select($"{col_ActionFlag.Name} = '{(int)action}'").First();
            dr[col_NowAction.Name] = Define.strNow;
            dgv_Action.FirstDisplayedScrollingRowIndex = Dt_Action.Rows.IndexOf(dr);
            Refresh();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // Button2 makes No the default, so pressing Enter does not cancel.
            var result = MessageBox.Show(this, "処理を中止しますか？", "処理中止", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.Yes)
            {
                Cancel = true;
                btn_Cancel.Enabled = false;
            }
        }

        /// <summary> 現在状況の表示範囲を初期化 </summary>
        public void InitPrgValue()
        {
            // A maximum of 1 suits a step with a single unit of work.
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
        /// <returns>true:継続,false:中止</returns>
        public bool UpdatePrgValue()
        {
            // コントロールの更新
            Application.DoEvents();

            // 中止
            if (Cancel)
            {
                return false;
            }

            // 現在処理数が最大数に達していなければ範囲内で更新
            if (prg.Value + 1 < prg.Maximum)
            {
                // Going two ahead and one back nets a one-step advance; moving the value backwards
                // makes the visual-styles bar draw the new position at once instead of animating
                // toward it. E.g. Value 3, Maximum 10: 3 + 1 < 10, so 5, then 4.
                prg.Value += 2;
                prg.Value--;
            }
            // 現在処理数≧最大数 であれば最大数を更新しながら進捗状況を表示
            else
            {
                // At or near the end, Value+2 would pass Maximum, so Maximum is raised by two for
                // the jump and then lowered again. Lowering Maximum below Value pulls Value down
                // to it, so once the bar is full, further calls leave it at Maximum rather than
                // failing.
                prg.Maximum += 2;
                // E.g. Value 9, Maximum 10: Maximum 12, Value 11, then 10, Maximum back to 10,
                // shown as "10 / 10".
                prg.Value += 2;
                prg.Value--;
                prg.Maximum -= 2;
            }
            txt_Count.Text = prg.Value + @" / " + prg.Maximum;

            // テキストボックスの更新
            Refresh();

            // Returns true whenever Cancel is unset, including when the bar is already full.
            return true;
        }

        /// <summary> 完了数ラベルを更新 </summary>
        /// <returns>true:継続,false:中止</returns>
        public bool UpdateCompletedNum()
        {
            // コントロールの更新
            Application.DoEvents();

            // 中止
            if (Cancel)
            {
                return false;
            }

            if (bIsVisible_CompletedNum)
            {
                // Pre-increment: the first call after the counter is reset shows 1, and each later
                // call adds one.
                txt_Count.Text = $@"{prg.Value} / {prg.Maximum}(処理数 = {++CompletedNum})";
                txt_Count.Refresh();
            }

            return true;
        }

        private void Dgv_SelectionChanged(object sender, EventArgs e)
        {
            var dgv = sender as DataGridView;
            // Clearing on every selection change keeps both grids free of any visible selection.
            dgv.ClearSelection();
        }

        private void FormProgress_CreateDefs_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Same effect as the Cancel button, but with no confirmation prompt.
                Cancel = true;
                btn_Cancel.Enabled = false;
            }
        }

        private void FormProgress_CreateDefs_Load(object sender, EventArgs e)
        {
            // The timer runs from Load until FormClosing and only manages the cursor.
            tim.Start();

            for (int i = 0; i < Dt_Grp.Rows.Count; i++)
            {
                // Index i addresses the same row in the table and the bound grid, since rows were
                // added in order and never sorted.
                if (!TargetGrps.Contains(Dt_Grp.Rows[i][col_Grp.Name].ToString()))
                {
                    dgv_Grp.Rows[i].DefaultCellStyle.ForeColor = System.Drawing.Color.Gray;
                }
            }

            //縦幅禁止
            MaximumSize = Size;
            MinimumSize = Size;
            FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        private void tim_TickAsync(object sender, EventArgs e)
        {
            // Only while the pointer is outside the client area and showing the default cursor
            // does it switch to the wait cursor, so controls inside the form keep their normal
            // cursor.
            if (Cursor.Current == Cursors.Default && !ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                Cursor.Current = Cursors.WaitCursor;
            }
        }

        private void FormProgress_CreateDefs_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.ChangeAllNotNow_Grp();
            this.ChangeAllNotNow_Action();
            if (this.Cancel)
            {
                // Goes through the text overload, which hides the progress panel and shows the
                // message in its place.
                this.NowAction("処理を中止しました。");
            }
            else
            {
                this.NowAction("処理を終了しました。");
            }
            // Blocks the UI thread for 100 ms after the message is painted, so it stays on screen
            // briefly before the form closes.
            System.Threading.Thread.Sleep(100);
            tim.Stop();
        }
		#endregion

		#region 外部メソッド
		public void SetEnabled_BtnCancel(bool bState)
        {
            btn_Cancel.Enabled = bState;
            // While the button is disabled, the wait cursor shows over the whole screen.
            if (bState) Cursor.Current = Cursors.Default;
            else Cursor.Current = Cursors.WaitCursor;
        }
		#endregion
	}
}
