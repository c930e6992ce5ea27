namespace AttributeInfoManagement
{
    partial class FormProgress_CreateDefs
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.dgv_Grp = new DataGridViewEx();
            this.col_NowGrp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Grp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label2 = new System.Windows.Forms.Label();
            this.dgv_Action = new DataGridViewEx();
            this.col_NowAction = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Action = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_ActionFlag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label3 = new System.Windows.Forms.Label();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.prg = new System.Windows.Forms.ProgressBar();
            this.txt_Action = new System.Windows.Forms.TextBox();
            this.txt_Count = new System.Windows.Forms.TextBox();
            this.pnl_prg = new System.Windows.Forms.Panel();
            this.tim = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Grp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Action)).BeginInit();
            this.pnl_prg.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "処理中のグループ";
            // 
            // dgv_Grp
            // 
            this.dgv_Grp.AllowUserToAddRows = false;
            this.dgv_Grp.AllowUserToDeleteRows = false;
            this.dgv_Grp.AllowUserToResizeColumns = false;
            this.dgv_Grp.AllowUserToResizeRows = false;
            this.dgv_Grp.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgv_Grp.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_Grp.ColumnHeadersVisible = false;
            this.dgv_Grp.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_NowGrp,
            this.col_Grp});
            this.dgv_Grp.Location = new System.Drawing.Point(20, 33);
            this.dgv_Grp.Name = "dgv_Grp";
            this.dgv_Grp.RowHeadersVisible = false;
            this.dgv_Grp.RowTemplate.Height = 21;
            this.dgv_Grp.Size = new System.Drawing.Size(213, 150);
            this.dgv_Grp.TabIndex = 1;
            this.dgv_Grp.TabStop = false;
            this.dgv_Grp.SelectionChanged += new System.EventHandler(this.Dgv_SelectionChanged);
            // 
            // col_NowGrp
            // 
            this.col_NowGrp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_NowGrp.DataPropertyName = "col_NowGrp";
            this.col_NowGrp.HeaderText = "Column1";
            this.col_NowGrp.Name = "col_NowGrp";
            this.col_NowGrp.ReadOnly = true;
            this.col_NowGrp.Width = 5;
            // 
            // col_Grp
            // 
            this.col_Grp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Grp.DataPropertyName = "col_Grp";
            this.col_Grp.HeaderText = "Column1";
            this.col_Grp.Name = "col_Grp";
            this.col_Grp.ReadOnly = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 197);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "実行中の処理";
            // 
            // dgv_Action
            // 
            this.dgv_Action.AllowUserToAddRows = false;
            this.dgv_Action.AllowUserToDeleteRows = false;
            this.dgv_Action.AllowUserToResizeColumns = false;
            this.dgv_Action.AllowUserToResizeRows = false;
            this.dgv_Action.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgv_Action.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_Action.ColumnHeadersVisible = false;
            this.dgv_Action.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_NowAction,
            this.col_Action,
            this.col_ActionFlag});
            this.dgv_Action.Location = new System.Drawing.Point(20, 212);
            this.dgv_Action.Name = "dgv_Action";
            this.dgv_Action.ReadOnly = true;
            this.dgv_Action.RowHeadersVisible = false;
            this.dgv_Action.RowTemplate.Height = 21;
            this.dgv_Action.Size = new System.Drawing.Size(326, 150);
            this.dgv_Action.TabIndex = 3;
            this.dgv_Action.TabStop = false;
            this.dgv_Action.SelectionChanged += new System.EventHandler(this.Dgv_SelectionChanged);
            // 
            // col_NowAction
            // 
            this.col_NowAction.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_NowAction.DataPropertyName = "col_NowAction";
            this.col_NowAction.HeaderText = "Column1";
            this.col_NowAction.Name = "col_NowAction";
            this.col_NowAction.ReadOnly = true;
            this.col_NowAction.Width = 5;
            // 
            // col_Action
            // 
            this.col_Action.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Action.DataPropertyName = "col_Action";
            this.col_Action.HeaderText = "Column1";
            this.col_Action.Name = "col_Action";
            this.col_Action.ReadOnly = true;
            // 
            // col_ActionFlag
            // 
            this.col_ActionFlag.DataPropertyName = "col_ActionFlag";
            this.col_ActionFlag.HeaderText = "Column1";
            this.col_ActionFlag.Name = "col_ActionFlag";
            this.col_ActionFlag.ReadOnly = true;
            this.col_ActionFlag.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(18, 382);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "処理状況";
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(131, 459);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(102, 25);
            this.btn_Cancel.TabIndex = 5;
            this.btn_Cancel.Text = "中止";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // prg
            // 
            this.prg.Location = new System.Drawing.Point(0, 0);
            this.prg.Name = "prg";
            this.prg.Size = new System.Drawing.Size(326, 23);
            this.prg.Step = 1;
            this.prg.TabIndex = 6;
            // 
            // txt_Action
            // 
            this.txt_Action.BackColor = System.Drawing.SystemColors.Control;
            this.txt_Action.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_Action.Cursor = System.Windows.Forms.Cursors.Default;
            this.txt_Action.Location = new System.Drawing.Point(20, 397);
            this.txt_Action.Multiline = true;
            this.txt_Action.Name = "txt_Action";
            this.txt_Action.ReadOnly = true;
            this.txt_Action.Size = new System.Drawing.Size(326, 56);
            this.txt_Action.TabIndex = 7;
            this.txt_Action.TabStop = false;
            this.txt_Action.Visible = false;
            // 
            // txt_Count
            // 
            this.txt_Count.BackColor = System.Drawing.SystemColors.Control;
            this.txt_Count.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_Count.Cursor = System.Windows.Forms.Cursors.Default;
            this.txt_Count.Location = new System.Drawing.Point(3, 29);
            this.txt_Count.Name = "txt_Count";
            this.txt_Count.ReadOnly = true;
            this.txt_Count.Size = new System.Drawing.Size(320, 12);
            this.txt_Count.TabIndex = 8;
            this.txt_Count.TabStop = false;
            this.txt_Count.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // pnl_prg
            // 
            this.pnl_prg.Controls.Add(this.prg);
            this.pnl_prg.Controls.Add(this.txt_Count);
            this.pnl_prg.Location = new System.Drawing.Point(20, 397);
            this.pnl_prg.Name = "pnl_prg";
            this.pnl_prg.Size = new System.Drawing.Size(326, 56);
            this.pnl_prg.TabIndex = 9;
            // 
            // tim
            // 
            this.tim.Tick += new System.EventHandler(this.tim_TickAsync);
            // 
            // FormProgress_CreateDefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(362, 498);
            this.ControlBox = false;
            this.Controls.Add(this.pnl_prg);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.dgv_Action);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dgv_Grp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txt_Action);
            this.Controls.Add(this.label3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgress_CreateDefs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "属性付与実行状況";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormProgress_CreateDefs_FormClosing);
            this.Load += new System.EventHandler(this.FormProgress_CreateDefs_Load);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.FormProgress_CreateDefs_PreviewKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Grp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Action)).EndInit();
            this.pnl_prg.ResumeLayout(false);
            this.pnl_prg.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private DataGridViewEx dgv_Grp;
        private System.Windows.Forms.Label label2;
        private DataGridViewEx dgv_Action;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.ProgressBar prg;
        private System.Windows.Forms.TextBox txt_Action;
        private System.Windows.Forms.TextBox txt_Count;
        private System.Windows.Forms.Panel pnl_prg;
        private System.Windows.Forms.Timer tim;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_NowGrp;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Grp;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_NowAction;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Action;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_ActionFlag;
    }
}
