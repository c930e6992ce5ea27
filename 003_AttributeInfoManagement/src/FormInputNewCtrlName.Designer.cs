namespace AttributeInfoManagement
{
    partial class FormInputNewCtrlName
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
            txt_CtrlFileName = new TextBox();
            label1 = new Label();
            btn_OK = new Button();
            btn_Cancel = new Button();
            SuspendLayout();
            // 
            // txt_CtrlFileName
            // 
            txt_CtrlFileName.Location = new Point(139, 15);
            txt_CtrlFileName.Name = "txt_CtrlFileName";
            txt_CtrlFileName.Size = new Size(269, 19);
            txt_CtrlFileName.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 18);
            label1.Name = "label1";
            label1.Size = new Size(105, 12);
            label1.TabIndex = 0;
            label1.Text = "コントロールファイル名";
            // 
            // btn_OK
            // 
            btn_OK.Location = new Point(214, 40);
            btn_OK.Name = "btn_OK";
            btn_OK.Size = new Size(94, 25);
            btn_OK.TabIndex = 2;
            btn_OK.Text = "OK";
            btn_OK.UseVisualStyleBackColor = true;
            btn_OK.Click += new EventHandler(btn_OK_Click);
            // 
            // btn_Cancel
            // 
            btn_Cancel.DialogResult = DialogResult.Cancel;
            btn_Cancel.Location = new Point(314, 40);
            btn_Cancel.Name = "btn_Cancel";
            btn_Cancel.Size = new Size(94, 25);
            btn_Cancel.TabIndex = 3;
            btn_Cancel.Text = "キャンセル";
            btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // FormInputNewCtrlName
            // 
            AcceptButton = btn_OK;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = btn_Cancel;
            ClientSize = new Size(422, 78);
            Controls.Add(btn_Cancel);
            Controls.Add(btn_OK);
            Controls.Add(label1);
            Controls.Add(txt_CtrlFileName);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormInputNewCtrlName";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "新規コントロールファイル名を入力";
            Load += FormInputNewCtrlName_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private TextBox txt_CtrlFileName;
        private Label label1;
        private Button btn_OK;
        private Button btn_Cancel;
    }
}
