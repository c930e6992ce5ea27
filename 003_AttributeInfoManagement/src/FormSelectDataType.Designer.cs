using System.ComponentModel;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    partial class FormSelectDataType
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.col_Common = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Solid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_BlockRef = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_SurfAndFace = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Poly = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Line = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeColumns = false;
            this.dgv.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_Common,
            this.col_Solid,
            this.col_BlockRef,
            this.col_SurfAndFace,
            this.col_Poly,
            this.col_Line});
            this.dgv.EnableHeadersVisualStyles = false;
            this.dgv.Location = new System.Drawing.Point(0, 0);
            this.dgv.Name = "dgv";
            this.dgv.ReadOnly = true;
            this.dgv.RowHeadersVisible = false;
            this.dgv.RowTemplate.Height = 21;
            this.dgv.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dgv.Size = new System.Drawing.Size(648, 316);
            this.dgv.TabIndex = 0;
            this.dgv.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellClick);
            this.dgv.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellMouseEnter);
            this.dgv.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellMouseLeave);
            this.dgv.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dgv_DataBindingComplete);
            this.dgv.SelectionChanged += new System.EventHandler(this.dgv_SelectionChanged);
            // 
            // col_Common
            // 
            this.col_Common.DataPropertyName = "col_Common";
            this.col_Common.HeaderText = "共通";
            this.col_Common.Name = "col_Common";
            this.col_Common.ReadOnly = true;
            this.col_Common.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_Common.Width = 35;
            // 
            // col_Solid
            // 
            this.col_Solid.DataPropertyName = "col_Solid";
            this.col_Solid.HeaderText = "3Dソリッド";
            this.col_Solid.Name = "col_Solid";
            this.col_Solid.ReadOnly = true;
            this.col_Solid.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_Solid.Width = 57;
            // 
            // col_BlockRef
            // 
            this.col_BlockRef.DataPropertyName = "col_BlockRef";
            this.col_BlockRef.HeaderText = "ブロック参照";
            this.col_BlockRef.Name = "col_BlockRef";
            this.col_BlockRef.ReadOnly = true;
            this.col_BlockRef.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_BlockRef.Width = 68;
            // 
            // col_SurfAndFace
            // 
            this.col_SurfAndFace.DataPropertyName = "col_SurfAndFace";
            this.col_SurfAndFace.HeaderText = "サーフェス";
            this.col_SurfAndFace.Name = "col_SurfAndFace";
            this.col_SurfAndFace.ReadOnly = true;
            this.col_SurfAndFace.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_SurfAndFace.Width = 55;
            // 
            // col_Poly
            // 
            this.col_Poly.DataPropertyName = "col_Poly";
            this.col_Poly.HeaderText = "ポリライン";
            this.col_Poly.Name = "col_Poly";
            this.col_Poly.ReadOnly = true;
            this.col_Poly.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_Poly.Width = 54;
            // 
            // col_Line
            // 
            this.col_Line.DataPropertyName = "col_Line";
            this.col_Line.HeaderText = "線";
            this.col_Line.Name = "col_Line";
            this.col_Line.ReadOnly = true;
            this.col_Line.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.col_Line.Width = 23;
            // 
            // FormSelectDataType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(648, 317);
            this.Controls.Add(this.dgv);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectDataType";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DataGridView dgv;
        private DataGridViewTextBoxColumn col_Common;
        private DataGridViewTextBoxColumn col_Solid;
        private DataGridViewTextBoxColumn col_BlockRef;
        private DataGridViewTextBoxColumn col_SurfAndFace;
        private DataGridViewTextBoxColumn col_Poly;
        private DataGridViewTextBoxColumn col_Line;
    }
}
