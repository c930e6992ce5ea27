/*
 * Keeps the grid's last column, when it is in Fill mode, at least as wide as its widest cell. A
 * value change in the last column or a row removal triggers the refit, except the first
 * last-column value change after construction, which only clears a flag.
 */
using System;
using System.Windows.Forms;

namespace AttributeInfoManagement
{
    public class DataGridViewEx : DataGridView
    {
        private bool CreateDgv { get; set; } = false;

        private System.ComponentModel.IContainer components = null;

        public DataGridViewEx()
        {
            InitializeComponent();
            // Set after construction so that the first value change in the last column is ignored.
            CreateDgv = true;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);

            if (e.ColumnIndex < this.Columns[this.ColumnCount - 1].Index)
            {

            }
            else
            {
                if (CreateDgv)
                {
                    CreateDgv = false;
                }
                else ChangeLastColWidth();

            }
        }

        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            base.OnRowsRemoved(e);

            // The removed rows may have held the widest cell, so the width is refit and can
            // shrink.
            ChangeLastColWidth();
        }

        public void ChangeLastColWidth()
        {
            // Mono clears the rows after the columns when the grid is disposed: no column, nothing to fit.
            if (ColumnCount < 1) return;
            // 最後のカラムを文字列に合わせた幅に変更
            var column = Columns[this.ColumnCount - 1];
            // Other modes are left alone. Resetting MinimumWidth to 5 first lets AllCells shrink
            // the column as well as grow it.
            if (column.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
            {
                //一時的にカラムの幅を自動調整に変更
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                //カラムの最小幅を５に設定
                column.MinimumWidth = 5;
                //カラムの幅を再調節
                AutoResizeColumn(column.Index, DataGridViewAutoSizeColumnMode.AllCells);
                //変更前の自動調整に戻して、ちらつき防止のために現在の幅を最小幅に設定
                column.MinimumWidth = column.Width;
                // Back in Fill, the column can still widen into spare space but cannot drop below
                // the fitted width.
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
