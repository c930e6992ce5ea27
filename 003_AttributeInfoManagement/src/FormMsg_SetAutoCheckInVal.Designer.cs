namespace AttributeInfoManagement
{
    partial class FormMsg_SetAutoCheckInVal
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
            this.btn_ON = new System.Windows.Forms.Button();
            this.btn_OFF = new System.Windows.Forms.Button();
            this.btn_PreVal = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_Msg
            // 
            this.lbl_Msg.Location = new System.Drawing.Point(20, 18);
            this.lbl_Msg.Name = "lbl_Msg";
            this.lbl_Msg.Size = new System.Drawing.Size(320, 48);
            this.lbl_Msg.TabIndex = 3;
            this.lbl_Msg.Text = "起動時のライセンス自動取得機能を設定してください。\r\n（設定はライセンス自動取得コマンドで変更できます。）";
            // 
            // btn_ON
            // 
            this.btn_ON.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_ON.Location = new System.Drawing.Point(20, 74);
            this.btn_ON.Name = "btn_ON";
            this.btn_ON.Size = new System.Drawing.Size(95, 24);
            this.btn_ON.TabIndex = 0;
            this.btn_ON.Text = "ON";
            this.btn_ON.UseVisualStyleBackColor = true;
            this.btn_ON.Click += new System.EventHandler(this.btn_ON_Click);
            // 
            // btn_OFF
            // 
            this.btn_OFF.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_OFF.Location = new System.Drawing.Point(121, 74);
            this.btn_OFF.Name = "btn_OFF";
            this.btn_OFF.Size = new System.Drawing.Size(95, 24);
            this.btn_OFF.TabIndex = 1;
            this.btn_OFF.Text = "OFF";
            this.btn_OFF.UseVisualStyleBackColor = true;
            this.btn_OFF.Click += new System.EventHandler(this.btn_OFF_Click);
            // 
            // btn_PreVal
            // 
            this.btn_PreVal.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_PreVal.Location = new System.Drawing.Point(222, 74);
            this.btn_PreVal.Name = "btn_PreVal";
            this.btn_PreVal.Size = new System.Drawing.Size(118, 24);
            this.btn_PreVal.TabIndex = 2;
            this.btn_PreVal.Text = "前回の設定値を使用";
            this.btn_PreVal.UseVisualStyleBackColor = true;
            this.btn_PreVal.Click += new System.EventHandler(this.btn_PreVal_Click);
            // 
            // FormMsg_SetAutoCheckInVal
            // 
            this.AcceptButton = this.btn_ON;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_PreVal;
            this.ClientSize = new System.Drawing.Size(360, 114);
            this.Controls.Add(this.lbl_Msg);
            this.Controls.Add(this.btn_PreVal);
            this.Controls.Add(this.btn_OFF);
            this.Controls.Add(this.btn_ON);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMsg_SetAutoCheckInVal";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ライセンス自動取得の設定";
            this.Load += new System.EventHandler(this.FormMsg_SetAutoCheckInVal_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lbl_Msg;
        private System.Windows.Forms.Button btn_ON;
        private System.Windows.Forms.Button btn_OFF;
        private System.Windows.Forms.Button btn_PreVal;
    }
}
