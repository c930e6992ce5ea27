namespace AttributeInfoManagement
{
    partial class FormMngAttrTypeInfo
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_InfoFileName = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.nud_BranchNum = new System.Windows.Forms.NumericUpDown();
            this.btn_Overwrite = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.cmb_AttrType = new System.Windows.Forms.ComboBox();
            this.dgv_AttrTypeInfo = new DataGridViewEx();
            this.col_Header = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_AttrName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_DataType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_SelectDataType = new System.Windows.Forms.DataGridViewButtonColumn();
            this.col_Flag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_RelPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_SelectFolder = new System.Windows.Forms.DataGridViewButtonColumn();
            this.col_Extension = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btn_ConvRelPath = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_BranchNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_AttrTypeInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "属性情報ファイル名";
            // 
            // lbl_InfoFileName
            // 
            this.lbl_InfoFileName.AutoSize = true;
            this.lbl_InfoFileName.Location = new System.Drawing.Point(30, 35);
            this.lbl_InfoFileName.Name = "lbl_InfoFileName";
            this.lbl_InfoFileName.Size = new System.Drawing.Size(72, 12);
            this.lbl_InfoFileName.TabIndex = 1;
            this.lbl_InfoFileName.Text = "InfoFileName";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 2;
            this.label3.Text = "属性種別";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(231, 61);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(41, 12);
            this.label5.TabIndex = 4;
            this.label5.Text = "枝番数";
            this.label5.Visible = false;
            // 
            // nud_BranchNum
            // 
            this.nud_BranchNum.Location = new System.Drawing.Point(233, 80);
            this.nud_BranchNum.Name = "nud_BranchNum";
            this.nud_BranchNum.Size = new System.Drawing.Size(58, 19);
            this.nud_BranchNum.TabIndex = 5;
            this.nud_BranchNum.TabStop = false;
            this.nud_BranchNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nud_BranchNum.Visible = false;
            // 
            // btn_Overwrite
            // 
            this.btn_Overwrite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_Overwrite.Location = new System.Drawing.Point(12, 438);
            this.btn_Overwrite.Name = "btn_Overwrite";
            this.btn_Overwrite.Size = new System.Drawing.Size(158, 27);
            this.btn_Overwrite.TabIndex = 7;
            this.btn_Overwrite.Text = "属性名称の上書き";
            this.btn_Overwrite.UseVisualStyleBackColor = true;
            this.btn_Overwrite.Click += new System.EventHandler(this.btn_Overwrite_Click);
            // 
            // btn_OK
            // 
            this.btn_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_OK.Location = new System.Drawing.Point(609, 438);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(89, 27);
            this.btn_OK.TabIndex = 8;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(704, 438);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(89, 27);
            this.btn_Cancel.TabIndex = 9;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // cmb_AttrType
            // 
            this.cmb_AttrType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_AttrType.FormattingEnabled = true;
            this.cmb_AttrType.Location = new System.Drawing.Point(32, 79);
            this.cmb_AttrType.Name = "cmb_AttrType";
            this.cmb_AttrType.Size = new System.Drawing.Size(184, 20);
            this.cmb_AttrType.TabIndex = 3;
            this.cmb_AttrType.SelectedIndexChanged += new System.EventHandler(this.cmb_AttrType_SelectedIndexChanged);
            // 
            // dgv_AttrTypeInfo
            // 
            this.dgv_AttrTypeInfo.AllowUserToAddRows = false;
            this.dgv_AttrTypeInfo.AllowUserToDeleteRows = false;
            this.dgv_AttrTypeInfo.AllowUserToResizeColumns = false;
            this.dgv_AttrTypeInfo.AllowUserToResizeRows = false;
            this.dgv_AttrTypeInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgv_AttrTypeInfo.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv_AttrTypeInfo.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgv_AttrTypeInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_AttrTypeInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_Header,
            this.col_AttrName,
            this.col_DataType,
            this.col_SelectDataType,
            this.col_Flag,
            this.col_RelPath,
            this.col_SelectFolder,
            this.col_Extension});
            this.dgv_AttrTypeInfo.Location = new System.Drawing.Point(12, 114);
            this.dgv_AttrTypeInfo.Name = "dgv_AttrTypeInfo";
            this.dgv_AttrTypeInfo.RowHeadersVisible = false;
            this.dgv_AttrTypeInfo.RowTemplate.Height = 21;
            this.dgv_AttrTypeInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgv_AttrTypeInfo.Size = new System.Drawing.Size(781, 318);
            this.dgv_AttrTypeInfo.TabIndex = 10;
            this.dgv_AttrTypeInfo.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_AttrTypeInfo_CellClick);
            this.dgv_AttrTypeInfo.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_AttrTypeInfo_CellDoubleClick);
            this.dgv_AttrTypeInfo.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_AttrTypeInfo_CellEnter);
            this.dgv_AttrTypeInfo.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.Dgv_AttrTypeInfo_OnEditModeOn);
            // 
            // col_Header
            // 
            this.col_Header.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_Header.HeaderText = "属性情報ファイルヘッダー";
            this.col_Header.MinimumWidth = 130;
            this.col_Header.Name = "col_Header";
            this.col_Header.ReadOnly = true;
            this.col_Header.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_Header.Width = 130;
            // 
            // col_AttrName
            // 
            this.col_AttrName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_AttrName.HeaderText = "属性名称";
            this.col_AttrName.Name = "col_AttrName";
            this.col_AttrName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_AttrName.Width = 59;
            // 
            // col_DataType
            // 
            this.col_DataType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            this.col_DataType.DefaultCellStyle = dataGridViewCellStyle2;
            this.col_DataType.HeaderText = "データタイプ";
            this.col_DataType.Name = "col_DataType";
            this.col_DataType.ReadOnly = true;
            this.col_DataType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.col_DataType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_DataType.Width = 65;
            // 
            // col_SelectDataType
            // 
            this.col_SelectDataType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.col_SelectDataType.DefaultCellStyle = dataGridViewCellStyle3;
            this.col_SelectDataType.HeaderText = "";
            this.col_SelectDataType.Name = "col_SelectDataType";
            this.col_SelectDataType.Text = "▼";
            this.col_SelectDataType.UseColumnTextForButtonValue = true;
            this.col_SelectDataType.Width = 5;
            // 
            // col_Flag
            // 
            this.col_Flag.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.col_Flag.DefaultCellStyle = dataGridViewCellStyle4;
            this.col_Flag.HeaderText = "キーフラグ";
            this.col_Flag.Name = "col_Flag";
            this.col_Flag.ReadOnly = true;
            this.col_Flag.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.col_Flag.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_Flag.Width = 56;
            // 
            // col_RelPath
            // 
            this.col_RelPath.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_RelPath.HeaderText = "外部参照・フォルダーパス";
            this.col_RelPath.Name = "col_RelPath";
            this.col_RelPath.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_RelPath.Width = 129;
            // 
            // col_SelectFolder
            // 
            this.col_SelectFolder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.col_SelectFolder.HeaderText = "";
            this.col_SelectFolder.Name = "col_SelectFolder";
            this.col_SelectFolder.Text = "…";
            this.col_SelectFolder.UseColumnTextForButtonValue = true;
            this.col_SelectFolder.Width = 5;
            // 
            // col_Extension
            // 
            this.col_Extension.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Extension.HeaderText = "外部参照拡張子";
            this.col_Extension.Name = "col_Extension";
            this.col_Extension.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // btn_ConvRelPath
            // 
            this.btn_ConvRelPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_ConvRelPath.Location = new System.Drawing.Point(176, 438);
            this.btn_ConvRelPath.Name = "btn_ConvRelPath";
            this.btn_ConvRelPath.Size = new System.Drawing.Size(158, 27);
            this.btn_ConvRelPath.TabIndex = 11;
            this.btn_ConvRelPath.Text = "相対パスへ変換";
            this.btn_ConvRelPath.UseVisualStyleBackColor = true;
            this.btn_ConvRelPath.Click += new System.EventHandler(this.btn_ConvRelPath_Click);
            // 
            // FormMngAttrTypeInfo
            // 
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(805, 477);
            this.Controls.Add(this.btn_ConvRelPath);
            this.Controls.Add(this.cmb_AttrType);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Overwrite);
            this.Controls.Add(this.nud_BranchNum);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lbl_InfoFileName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dgv_AttrTypeInfo);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "FormMngAttrTypeInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "属性種別情報の管理・詳細設定";
            ((System.ComponentModel.ISupportInitialize)(this.nud_BranchNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_AttrTypeInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbl_InfoFileName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown nud_BranchNum;
        private System.Windows.Forms.Button btn_Overwrite;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.ComboBox cmb_AttrType;
        private DataGridViewEx dgv_AttrTypeInfo;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Header;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_AttrName;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_DataType;
        private System.Windows.Forms.DataGridViewButtonColumn col_SelectDataType;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Flag;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_RelPath;
        private System.Windows.Forms.DataGridViewButtonColumn col_SelectFolder;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Extension;
        private System.Windows.Forms.Button btn_ConvRelPath;
    }
}
