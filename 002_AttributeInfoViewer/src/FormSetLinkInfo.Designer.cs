namespace AttributeInfoViewer
{
    partial class FormSetLinkInfo
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lbl_LnkInfoPath;
        private System.Windows.Forms.TextBox txt_LnkInfoPath;
        private System.Windows.Forms.DataGridView dgv_LnkInfo;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_UniqueName;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_OtherName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_ChkOtherName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_ChkPath;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_ChkLnk;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_ChkExtension;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_Default;
        private System.Windows.Forms.DataGridViewComboBoxColumn col_Category;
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
            this.lbl_LnkInfoPath = new System.Windows.Forms.Label();
            this.txt_LnkInfoPath = new System.Windows.Forms.TextBox();
            this.dgv_LnkInfo = new System.Windows.Forms.DataGridView();
            this.col_UniqueName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_OtherName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_ChkOtherName = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_ChkPath = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_ChkLnk = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_ChkExtension = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_Default = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_Category = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_LnkInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_LnkInfoPath
            // 
            this.lbl_LnkInfoPath.AutoSize = true;
            this.lbl_LnkInfoPath.Location = new System.Drawing.Point(18, 17);
            this.lbl_LnkInfoPath.Name = "lbl_LnkInfoPath";
            this.lbl_LnkInfoPath.Size = new System.Drawing.Size(125, 12);
            this.lbl_LnkInfoPath.TabIndex = 0;
            this.lbl_LnkInfoPath.Text = "リンク設定情報ファイル";
            // 
            // txt_LnkInfoPath
            // 
            this.txt_LnkInfoPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_LnkInfoPath.Location = new System.Drawing.Point(150, 14);
            this.txt_LnkInfoPath.Name = "txt_LnkInfoPath";
            this.txt_LnkInfoPath.ReadOnly = true;
            this.txt_LnkInfoPath.Size = new System.Drawing.Size(612, 19);
            this.txt_LnkInfoPath.TabIndex = 1;
            this.txt_LnkInfoPath.TabStop = false;
            // 
            // dgv_LnkInfo
            // 
            this.dgv_LnkInfo.AllowUserToAddRows = false;
            this.dgv_LnkInfo.AllowUserToDeleteRows = false;
            this.dgv_LnkInfo.AllowUserToResizeRows = false;
            this.dgv_LnkInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgv_LnkInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_LnkInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_UniqueName,
            this.col_OtherName,
            this.col_ChkOtherName,
            this.col_ChkPath,
            this.col_ChkLnk,
            this.col_ChkExtension,
            this.col_Default,
            this.col_Category});
            this.dgv_LnkInfo.Location = new System.Drawing.Point(20, 42);
            this.dgv_LnkInfo.Name = "dgv_LnkInfo";
            this.dgv_LnkInfo.RowHeadersVisible = false;
            this.dgv_LnkInfo.RowTemplate.Height = 21;
            this.dgv_LnkInfo.Size = new System.Drawing.Size(742, 260);
            this.dgv_LnkInfo.TabIndex = 2;
            // 
            // col_UniqueName
            // 
            this.col_UniqueName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_UniqueName.HeaderText = "対象プロパティ";
            this.col_UniqueName.Name = "col_UniqueName";
            this.col_UniqueName.ReadOnly = true;
            // 
            // col_OtherName
            // 
            this.col_OtherName.HeaderText = "別名";
            this.col_OtherName.Name = "col_OtherName";
            this.col_OtherName.Width = 120;
            // 
            // col_ChkOtherName
            // 
            this.col_ChkOtherName.HeaderText = "別名を含める";
            this.col_ChkOtherName.Name = "col_ChkOtherName";
            this.col_ChkOtherName.Width = 70;
            // 
            // col_ChkPath
            // 
            this.col_ChkPath.HeaderText = "リンク先のPathまたはURLを含める";
            this.col_ChkPath.Name = "col_ChkPath";
            this.col_ChkPath.Width = 100;
            // 
            // col_ChkLnk
            // 
            this.col_ChkLnk.HeaderText = "リンク先を示す文言";
            this.col_ChkLnk.Name = "col_ChkLnk";
            this.col_ChkLnk.Width = 80;
            // 
            // col_ChkExtension
            // 
            this.col_ChkExtension.HeaderText = "ファイルの拡張子を含める";
            this.col_ChkExtension.Name = "col_ChkExtension";
            this.col_ChkExtension.Width = 90;
            // 
            // col_Default
            // 
            this.col_Default.HeaderText = "既定";
            this.col_Default.Name = "col_Default";
            this.col_Default.Width = 50;
            // 
            // col_Category
            // 
            this.col_Category.HeaderText = "ハイパーリンク/ラベル";
            this.col_Category.Name = "col_Category";
            this.col_Category.Width = 110;
            // 
            // btn_OK
            // 
            this.btn_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_OK.Location = new System.Drawing.Point(566, 314);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(95, 24);
            this.btn_OK.TabIndex = 3;
            this.btn_OK.Text = "リンク生成";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(667, 314);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(95, 24);
            this.btn_Cancel.TabIndex = 4;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // FormSetLinkInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(782, 352);
            this.Controls.Add(this.lbl_LnkInfoPath);
            this.Controls.Add(this.txt_LnkInfoPath);
            this.Controls.Add(this.dgv_LnkInfo);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSetLinkInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "リンクの生成";
            ((System.ComponentModel.ISupportInitialize)(this.dgv_LnkInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
