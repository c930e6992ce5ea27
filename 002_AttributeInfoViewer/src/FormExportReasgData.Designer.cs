namespace AttributeInfoViewer
{
    partial class FormExportReasgData
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lbl_ReasgDir;
        private System.Windows.Forms.TextBox txt_ReasgDir;
        private System.Windows.Forms.Label lbl_CtrlName;
        private System.Windows.Forms.TextBox txt_CtrlName;
        private System.Windows.Forms.Label lbl_Check;
        private System.Windows.Forms.ListBox lst_Check;
        private System.Windows.Forms.Button btn_AddCheck;
        private System.Windows.Forms.Button btn_DeleteCheck;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージドリソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_ReasgDir = new System.Windows.Forms.Label();
            this.txt_ReasgDir = new System.Windows.Forms.TextBox();
            this.lbl_CtrlName = new System.Windows.Forms.Label();
            this.txt_CtrlName = new System.Windows.Forms.TextBox();
            this.lbl_Check = new System.Windows.Forms.Label();
            this.lst_Check = new System.Windows.Forms.ListBox();
            this.btn_AddCheck = new System.Windows.Forms.Button();
            this.btn_DeleteCheck = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_ReasgDir
            // 
            this.lbl_ReasgDir.AutoSize = true;
            this.lbl_ReasgDir.Location = new System.Drawing.Point(18, 18);
            this.lbl_ReasgDir.Name = "lbl_ReasgDir";
            this.lbl_ReasgDir.Size = new System.Drawing.Size(161, 12);
            this.lbl_ReasgDir.TabIndex = 0;
            this.lbl_ReasgDir.Text = "再付与用データセットフォルダー";
            // 
            // txt_ReasgDir
            // 
            this.txt_ReasgDir.Location = new System.Drawing.Point(20, 34);
            this.txt_ReasgDir.Name = "txt_ReasgDir";
            this.txt_ReasgDir.ReadOnly = true;
            this.txt_ReasgDir.Size = new System.Drawing.Size(460, 19);
            this.txt_ReasgDir.TabIndex = 1;
            this.txt_ReasgDir.TabStop = false;
            // 
            // lbl_CtrlName
            // 
            this.lbl_CtrlName.AutoSize = true;
            this.lbl_CtrlName.Location = new System.Drawing.Point(18, 66);
            this.lbl_CtrlName.Name = "lbl_CtrlName";
            this.lbl_CtrlName.Size = new System.Drawing.Size(269, 12);
            this.lbl_CtrlName.TabIndex = 2;
            this.lbl_CtrlName.Text = "コントロールファイル名（同名のフォルダーに出力します）";
            // 
            // txt_CtrlName
            // 
            this.txt_CtrlName.Location = new System.Drawing.Point(20, 82);
            this.txt_CtrlName.Name = "txt_CtrlName";
            this.txt_CtrlName.Size = new System.Drawing.Size(460, 19);
            this.txt_CtrlName.TabIndex = 3;
            // 
            // lbl_Check
            // 
            this.lbl_Check.AutoSize = true;
            this.lbl_Check.Location = new System.Drawing.Point(18, 114);
            this.lbl_Check.Name = "lbl_Check";
            this.lbl_Check.Size = new System.Drawing.Size(65, 12);
            this.lbl_Check.TabIndex = 4;
            this.lbl_Check.Text = "確認ファイル";
            // 
            // lst_Check
            // 
            this.lst_Check.FormattingEnabled = true;
            this.lst_Check.HorizontalScrollbar = true;
            this.lst_Check.ItemHeight = 12;
            this.lst_Check.Location = new System.Drawing.Point(20, 130);
            this.lst_Check.Name = "lst_Check";
            this.lst_Check.Size = new System.Drawing.Size(460, 148);
            this.lst_Check.TabIndex = 5;
            // 
            // btn_AddCheck
            // 
            this.btn_AddCheck.Location = new System.Drawing.Point(284, 284);
            this.btn_AddCheck.Name = "btn_AddCheck";
            this.btn_AddCheck.Size = new System.Drawing.Size(95, 24);
            this.btn_AddCheck.TabIndex = 6;
            this.btn_AddCheck.Text = "追加";
            this.btn_AddCheck.UseVisualStyleBackColor = true;
            this.btn_AddCheck.Click += new System.EventHandler(this.btn_AddCheck_Click);
            // 
            // btn_DeleteCheck
            // 
            this.btn_DeleteCheck.Location = new System.Drawing.Point(385, 284);
            this.btn_DeleteCheck.Name = "btn_DeleteCheck";
            this.btn_DeleteCheck.Size = new System.Drawing.Size(95, 24);
            this.btn_DeleteCheck.TabIndex = 7;
            this.btn_DeleteCheck.Text = "削除";
            this.btn_DeleteCheck.UseVisualStyleBackColor = true;
            this.btn_DeleteCheck.Click += new System.EventHandler(this.btn_DeleteCheck_Click);
            // 
            // btn_OK
            // 
            this.btn_OK.Location = new System.Drawing.Point(284, 326);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(95, 24);
            this.btn_OK.TabIndex = 8;
            this.btn_OK.Text = "出力";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(385, 326);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(95, 24);
            this.btn_Cancel.TabIndex = 9;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // FormExportReasgData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(500, 366);
            this.Controls.Add(this.lbl_ReasgDir);
            this.Controls.Add(this.txt_ReasgDir);
            this.Controls.Add(this.lbl_CtrlName);
            this.Controls.Add(this.txt_CtrlName);
            this.Controls.Add(this.lbl_Check);
            this.Controls.Add(this.lst_Check);
            this.Controls.Add(this.btn_AddCheck);
            this.Controls.Add(this.btn_DeleteCheck);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormExportReasgData";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "再付与データ出力";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
