namespace AttributeInfoManagement
{
    partial class FormExportAttrInfo
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btn_Cancel = new Button();
            btn_Export = new Button();
            ckl_Defs = new CheckedListBox();
            btn_Invert = new Button();
            btn_UncheckAll = new Button();
            btn_CheckAll = new Button();
            label1 = new Label();
            groupBox1 = new GroupBox();
            chk_UseDisplayOrder = new CheckBox();
            chk_Deduplication = new CheckBox();
            label2 = new Label();
            txt_FileName = new TextBox();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // btn_Cancel
            // 
            btn_Cancel.Anchor = AnchorStyles.Bottom;
            btn_Cancel.DialogResult = DialogResult.Cancel;
            btn_Cancel.Location = new Point(183, 471);
            btn_Cancel.Name = "btn_Cancel";
            btn_Cancel.Size = new Size(110, 28);
            btn_Cancel.TabIndex = 9;
            btn_Cancel.Text = "キャンセル";
            btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // btn_Export
            // 
            btn_Export.Anchor = AnchorStyles.Bottom;
            btn_Export.Location = new Point(57, 471);
            btn_Export.Name = "btn_Export";
            btn_Export.Size = new Size(110, 28);
            btn_Export.TabIndex = 8;
            btn_Export.Text = "出力";
            btn_Export.UseVisualStyleBackColor = true;
            btn_Export.Click += new EventHandler(btn_Export_Click);
            // 
            // ckl_Defs
            // 
            ckl_Defs.CheckOnClick = true;
            ckl_Defs.FormattingEnabled = true;
            ckl_Defs.HorizontalScrollbar = true;
            ckl_Defs.Location = new Point(12, 28);
            ckl_Defs.Name = "ckl_Defs";
            ckl_Defs.Size = new Size(322, 284);
            ckl_Defs.TabIndex = 1;
            // 
            // btn_Invert
            // 
            btn_Invert.Location = new Point(235, 318);
            btn_Invert.Name = "btn_Invert";
            btn_Invert.Size = new Size(99, 28);
            btn_Invert.TabIndex = 4;
            btn_Invert.Text = "チェック反転";
            btn_Invert.UseVisualStyleBackColor = true;
            btn_Invert.Click += new EventHandler(btn_Invert_Click);
            // 
            // btn_UncheckAll
            // 
            btn_UncheckAll.Location = new Point(108, 318);
            btn_UncheckAll.Name = "btn_UncheckAll";
            btn_UncheckAll.Size = new Size(121, 28);
            btn_UncheckAll.TabIndex = 3;
            btn_UncheckAll.Text = "すべてチェックを外す";
            btn_UncheckAll.UseVisualStyleBackColor = true;
            btn_UncheckAll.Click += new EventHandler(btn_UncheckAll_Click);
            // 
            // btn_CheckAll
            // 
            btn_CheckAll.Location = new Point(12, 318);
            btn_CheckAll.Name = "btn_CheckAll";
            btn_CheckAll.Size = new Size(90, 28);
            btn_CheckAll.TabIndex = 2;
            btn_CheckAll.Text = "すべてチェック";
            btn_CheckAll.UseVisualStyleBackColor = true;
            btn_CheckAll.Click += new EventHandler(btn_CheckAll_Click);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(10, 13);
            label1.Name = "label1";
            label1.Size = new Size(156, 12);
            label1.TabIndex = 0;
            label1.Text = "対象プロパティセット定義の指定";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(chk_UseDisplayOrder);
            groupBox1.Controls.Add(chk_Deduplication);
            groupBox1.Location = new Point(13, 353);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(321, 68);
            groupBox1.TabIndex = 5;
            groupBox1.TabStop = false;
            groupBox1.Text = "出力オプション";
            groupBox1.Visible = false;
            // 
            // chk_UseDisplayOrder
            // 
            chk_UseDisplayOrder.AutoSize = true;
            chk_UseDisplayOrder.Checked = true;
            chk_UseDisplayOrder.CheckState = CheckState.Checked;
            chk_UseDisplayOrder.Location = new Point(7, 42);
            chk_UseDisplayOrder.Name = "chk_UseDisplayOrder";
            chk_UseDisplayOrder.Size = new Size(215, 16);
            chk_UseDisplayOrder.TabIndex = 1;
            chk_UseDisplayOrder.Text = "プロパティセット定義の「順序」を使用する";
            chk_UseDisplayOrder.UseVisualStyleBackColor = true;
            // 
            // chk_Deduplication
            // 
            chk_Deduplication.AutoSize = true;
            chk_Deduplication.Checked = true;
            chk_Deduplication.CheckState = CheckState.Checked;
            chk_Deduplication.Location = new Point(7, 19);
            chk_Deduplication.Name = "chk_Deduplication";
            chk_Deduplication.Size = new Size(202, 16);
            chk_Deduplication.TabIndex = 0;
            chk_Deduplication.Text = "同一内容のデータはまとめて1行にする";
            chk_Deduplication.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(10, 429);
            label2.Name = "label2";
            label2.Size = new Size(75, 12);
            label2.TabIndex = 6;
            label2.Text = "出力ファイル名";
            // 
            // txt_FileName
            // 
            txt_FileName.Location = new Point(12, 444);
            txt_FileName.Name = "txt_FileName";
            txt_FileName.Size = new Size(322, 19);
            txt_FileName.TabIndex = 7;
            // 
            // FormExportAttrInfo
            // 
            AcceptButton = btn_Export;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = btn_Cancel;
            ClientSize = new Size(346, 512);
            Controls.Add(txt_FileName);
            Controls.Add(label2);
            Controls.Add(groupBox1);
            Controls.Add(ckl_Defs);
            Controls.Add(btn_Invert);
            Controls.Add(btn_UncheckAll);
            Controls.Add(btn_CheckAll);
            Controls.Add(label1);
            Controls.Add(btn_Export);
            Controls.Add(btn_Cancel);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormExportAttrInfo";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "属性情報のExcel出力";
            Load += FormExportAttrInfo_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Button btn_Cancel;
        private Button btn_Export;
        private CheckedListBox ckl_Defs;
        private Button btn_Invert;
        private Button btn_UncheckAll;
        private Button btn_CheckAll;
        private Label label1;
        private GroupBox groupBox1;
        private CheckBox chk_UseDisplayOrder;
        private CheckBox chk_Deduplication;
        private Label label2;
        private TextBox txt_FileName;
    }
}
