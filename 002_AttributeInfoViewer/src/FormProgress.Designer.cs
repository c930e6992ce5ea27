namespace AttributeInfoViewer
{
    partial class FormProgress
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox txt_Action;
        private System.Windows.Forms.ProgressBar prg;
        private System.Windows.Forms.TextBox txt_Count;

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
            this.txt_Action = new System.Windows.Forms.TextBox();
            this.prg = new System.Windows.Forms.ProgressBar();
            this.txt_Count = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txt_Action
            // 
            this.txt_Action.BackColor = System.Drawing.SystemColors.Control;
            this.txt_Action.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_Action.Location = new System.Drawing.Point(20, 16);
            this.txt_Action.Multiline = true;
            this.txt_Action.Name = "txt_Action";
            this.txt_Action.ReadOnly = true;
            this.txt_Action.Size = new System.Drawing.Size(326, 40);
            this.txt_Action.TabIndex = 0;
            this.txt_Action.TabStop = false;
            // 
            // prg
            // 
            this.prg.Location = new System.Drawing.Point(20, 62);
            this.prg.Name = "prg";
            this.prg.Size = new System.Drawing.Size(326, 23);
            this.prg.Step = 1;
            this.prg.TabIndex = 1;
            // 
            // txt_Count
            // 
            this.txt_Count.BackColor = System.Drawing.SystemColors.Control;
            this.txt_Count.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_Count.Location = new System.Drawing.Point(20, 91);
            this.txt_Count.Name = "txt_Count";
            this.txt_Count.ReadOnly = true;
            this.txt_Count.Size = new System.Drawing.Size(326, 12);
            this.txt_Count.TabIndex = 2;
            this.txt_Count.TabStop = false;
            this.txt_Count.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // FormProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(366, 118);
            this.ControlBox = false;
            this.Controls.Add(this.txt_Action);
            this.Controls.Add(this.prg);
            this.Controls.Add(this.txt_Count);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "処理状況";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
