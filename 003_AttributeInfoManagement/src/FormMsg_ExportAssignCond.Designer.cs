namespace AttributeInfoManagement
{
    partial class FormMsg_ExportAssignCond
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
            this.btn_Export = new System.Windows.Forms.Button();
            this.btn_Back = new System.Windows.Forms.Button();
            this.btn_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_Msg
            // 
            this.lbl_Msg.Location = new System.Drawing.Point(20, 18);
            this.lbl_Msg.Name = "lbl_Msg";
            this.lbl_Msg.Size = new System.Drawing.Size(360, 60);
            this.lbl_Msg.TabIndex = 3;
            this.lbl_Msg.Text = "属性付与条件が設定されたグループがないため、オブジェクトへのプロパティセットの付与は行われません。\r\nこのまま属性付与条件ファイルを出力しますか？";
            // 
            // btn_Export
            // 
            this.btn_Export.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_Export.Location = new System.Drawing.Point(20, 86);
            this.btn_Export.Name = "btn_Export";
            this.btn_Export.Size = new System.Drawing.Size(95, 24);
            this.btn_Export.TabIndex = 1;
            this.btn_Export.Text = "出力する";
            this.btn_Export.UseVisualStyleBackColor = true;
            // 
            // btn_Back
            // 
            this.btn_Back.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Back.Location = new System.Drawing.Point(121, 86);
            this.btn_Back.Name = "btn_Back";
            this.btn_Back.Size = new System.Drawing.Size(118, 24);
            this.btn_Back.TabIndex = 0;
            this.btn_Back.Text = "設定画面に戻る";
            this.btn_Back.UseVisualStyleBackColor = true;
            // 
            // btn_Close
            // 
            this.btn_Close.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.btn_Close.Location = new System.Drawing.Point(245, 86);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(135, 24);
            this.btn_Close.TabIndex = 2;
            this.btn_Close.Text = "出力せずに閉じる";
            this.btn_Close.UseVisualStyleBackColor = true;
            // 
            // FormMsg_ExportAssignCond
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_Back;
            this.ClientSize = new System.Drawing.Size(400, 126);
            this.Controls.Add(this.lbl_Msg);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.btn_Back);
            this.Controls.Add(this.btn_Export);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMsg_ExportAssignCond";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "属性付与条件ファイルの出力確認";
            this.Load += new System.EventHandler(this.FormMsg_ExportAssignCond_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lbl_Msg;
        private System.Windows.Forms.Button btn_Export;
        private System.Windows.Forms.Button btn_Back;
        private System.Windows.Forms.Button btn_Close;
    }
}
