namespace AttributeInfoManagement
{
    partial class FormDisplayControl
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

        #region コンポーネント デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.cmb_ProSetDef = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmb_ProDef = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmb_Val = new System.Windows.Forms.ComboBox();
            this.btn_Filter = new System.Windows.Forms.Button();
            this.btn_ShowAll = new System.Windows.Forms.Button();
            this.lbl_Msg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(113, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "プロパティセット定義";
            // 
            // cmb_ProSetDef
            // 
            this.cmb_ProSetDef.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_ProSetDef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_ProSetDef.Location = new System.Drawing.Point(12, 28);
            this.cmb_ProSetDef.Name = "cmb_ProSetDef";
            this.cmb_ProSetDef.Size = new System.Drawing.Size(226, 20);
            this.cmb_ProSetDef.TabIndex = 1;
            this.cmb_ProSetDef.SelectedIndexChanged += new System.EventHandler(this.cmb_ProSetDef_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "プロパティ";
            // 
            // cmb_ProDef
            // 
            this.cmb_ProDef.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_ProDef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_ProDef.Location = new System.Drawing.Point(12, 74);
            this.cmb_ProDef.Name = "cmb_ProDef";
            this.cmb_ProDef.Size = new System.Drawing.Size(226, 20);
            this.cmb_ProDef.TabIndex = 3;
            this.cmb_ProDef.SelectedIndexChanged += new System.EventHandler(this.cmb_ProDef_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 104);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(17, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "値";
            // 
            // cmb_Val
            // 
            this.cmb_Val.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmb_Val.Location = new System.Drawing.Point(12, 120);
            this.cmb_Val.Name = "cmb_Val";
            this.cmb_Val.Size = new System.Drawing.Size(226, 20);
            this.cmb_Val.TabIndex = 5;
            // 
            // btn_Filter
            // 
            this.btn_Filter.Location = new System.Drawing.Point(12, 152);
            this.btn_Filter.Name = "btn_Filter";
            this.btn_Filter.Size = new System.Drawing.Size(110, 24);
            this.btn_Filter.TabIndex = 6;
            this.btn_Filter.Text = "該当のみ表示";
            this.btn_Filter.UseVisualStyleBackColor = true;
            this.btn_Filter.Click += new System.EventHandler(this.btn_Filter_Click);
            // 
            // btn_ShowAll
            // 
            this.btn_ShowAll.Location = new System.Drawing.Point(128, 152);
            this.btn_ShowAll.Name = "btn_ShowAll";
            this.btn_ShowAll.Size = new System.Drawing.Size(110, 24);
            this.btn_ShowAll.TabIndex = 7;
            this.btn_ShowAll.Text = "すべて表示";
            this.btn_ShowAll.UseVisualStyleBackColor = true;
            this.btn_ShowAll.Click += new System.EventHandler(this.btn_ShowAll_Click);
            // 
            // lbl_Msg
            // 
            this.lbl_Msg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_Msg.Location = new System.Drawing.Point(10, 186);
            this.lbl_Msg.Name = "lbl_Msg";
            this.lbl_Msg.Size = new System.Drawing.Size(228, 60);
            this.lbl_Msg.TabIndex = 8;
            // 
            // FormDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lbl_Msg);
            this.Controls.Add(this.btn_ShowAll);
            this.Controls.Add(this.btn_Filter);
            this.Controls.Add(this.cmb_Val);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmb_ProDef);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmb_ProSetDef);
            this.Controls.Add(this.label1);
            this.Name = "FormDisplayControl";
            this.Size = new System.Drawing.Size(250, 260);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmb_ProSetDef;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmb_ProDef;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmb_Val;
        private System.Windows.Forms.Button btn_Filter;
        private System.Windows.Forms.Button btn_ShowAll;
        private System.Windows.Forms.Label lbl_Msg;
    }
}
