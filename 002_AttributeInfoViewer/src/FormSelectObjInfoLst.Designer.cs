namespace AttributeInfoViewer
{
    partial class FormSelectObjInfoLst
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgv_SelectObjs = new System.Windows.Forms.DataGridView();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tgv_InfoList = new TreeGridView.TreeGridView();
            this.Column3 = new TreeGridView.TreeGridColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_SelectObjs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tgv_InfoList)).BeginInit();
            this.SuspendLayout();
            // 
            // dgv_SelectObjs
            // 
            this.dgv_SelectObjs.AllowUserToAddRows = false;
            this.dgv_SelectObjs.AllowUserToDeleteRows = false;
            this.dgv_SelectObjs.AllowUserToResizeRows = false;
            this.dgv_SelectObjs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgv_SelectObjs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgv_SelectObjs.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv_SelectObjs.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgv_SelectObjs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_SelectObjs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1});
            this.dgv_SelectObjs.EnableHeadersVisualStyles = false;
            this.dgv_SelectObjs.Location = new System.Drawing.Point(22, 23);
            this.dgv_SelectObjs.MultiSelect = false;
            this.dgv_SelectObjs.Name = "dgv_SelectObjs";
            this.dgv_SelectObjs.ReadOnly = true;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv_SelectObjs.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgv_SelectObjs.RowHeadersVisible = false;
            this.dgv_SelectObjs.RowTemplate.Height = 21;
            this.dgv_SelectObjs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_SelectObjs.Size = new System.Drawing.Size(331, 135);
            this.dgv_SelectObjs.TabIndex = 0;
            this.dgv_SelectObjs.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_SelectObjs_CellMouseClick);
            this.dgv_SelectObjs.SelectionChanged += new System.EventHandler(this.dgv_SelectObjs_SelectionChanged);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(420, 589);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(104, 25);
            this.btn_Cancel.TabIndex = 2;
            this.btn_Cancel.Text = "キャンセル";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Width = 23;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 5;
            // 
            // tgv_InfoList
            // 
            this.tgv_InfoList.AllowUserToAddRows = false;
            this.tgv_InfoList.AllowUserToDeleteRows = false;
            this.tgv_InfoList.AllowUserToResizeRows = false;
            this.tgv_InfoList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tgv_InfoList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.tgv_InfoList.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.tgv_InfoList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.tgv_InfoList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tgv_InfoList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column4,
            this.Column5});
            this.tgv_InfoList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.tgv_InfoList.ImageList = null;
            this.tgv_InfoList.Location = new System.Drawing.Point(21, 164);
            this.tgv_InfoList.MultiSelect = false;
            this.tgv_InfoList.Name = "tgv_InfoList";
            this.tgv_InfoList.RowHeadersVisible = false;
            this.tgv_InfoList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.tgv_InfoList.Size = new System.Drawing.Size(503, 419);
            this.tgv_InfoList.TabIndex = 1;
            this.tgv_InfoList.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.tgv_InfoList_CellMouseClick);
            // 
            // Column3
            // 
            this.Column3.DefaultNodeImage = null;
            this.Column3.HeaderText = "属性種別/属性名称";
            this.Column3.Name = "Column3";
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column3.Width = 113;
            // 
            // Column4
            // 
            this.Column4.HeaderText = "属性値";
            this.Column4.Name = "Column4";
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column4.Width = 47;
            // 
            // Column5
            // 
            this.Column5.HeaderText = "データタイプ";
            this.Column5.Name = "Column5";
            this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column5.Width = 65;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 23;
            // 
            // FormSelectObjInfoLst
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(550, 638);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.dgv_SelectObjs);
            this.Controls.Add(this.tgv_InfoList);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(566, 349);
            this.Name = "FormSelectObjInfoLst";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Deactivate += new System.EventHandler(this.FormSelectObjInfoLst_Deactivate);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormSelectObjInfoLst_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_SelectObjs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tgv_InfoList)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private TreeGridView.TreeGridView tgv_InfoList;
        private System.Windows.Forms.DataGridView dgv_SelectObjs;
        private System.Windows.Forms.Button btn_Cancel;
        private TreeGridView.TreeGridColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
    }
}
