namespace AttributeInfoManagement
{
    partial class FormMsg_ShowFormSetConds
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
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
            this.lbl_Msg = new System.Windows.Forms.Label();
            this.txt_Action = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lbl_Msg
            // 
            this.lbl_Msg.AutoSize = true;
            this.lbl_Msg.Location = new System.Drawing.Point(20, 18);
            this.lbl_Msg.Name = "lbl_Msg";
            this.lbl_Msg.Size = new System.Drawing.Size(281, 12);
            this.lbl_Msg.TabIndex = 0;
            this.lbl_Msg.Text = "属性付与条件設定画面を表示しています。しばらくお待ちください。";
            // 
            // txt_Action
            // 
            this.txt_Action.BackColor = System.Drawing.SystemColors.Control;
            this.txt_Action.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_Action.Cursor = System.Windows.Forms.Cursors.Default;
            this.txt_Action.Location = new System.Drawing.Point(20, 42);
            this.txt_Action.Multiline = true;
            this.txt_Action.Name = "txt_Action";
            this.txt_Action.ReadOnly = true;
            this.txt_Action.Size = new System.Drawing.Size(340, 30);
            this.txt_Action.TabIndex = 1;
            this.txt_Action.TabStop = false;
            // 
            // FormMsg_ShowFormSetConds
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(380, 86);
            this.ControlBox = false;
            this.Controls.Add(this.txt_Action);
            this.Controls.Add(this.lbl_Msg);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMsg_ShowFormSetConds";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "属性付与条件設定";
            this.Load += new System.EventHandler(this.FormMsg_ShowFormSetConds_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lbl_Msg;
        private System.Windows.Forms.TextBox txt_Action;
    }
}
