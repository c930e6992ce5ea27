/*
 * Extends the grid so that rows added from value arrays enter the collection already filled, and
 * keeps the grid's own scroll bars enabled or disabled in step with the grid.
 */
using System.Windows.Forms;

namespace AttributeInfoViewer
{
    /// <summary>
    /// データグリッドビュー
    /// </summary>
    internal class DataGridView_Ex : DataGridView
    {
        /// <summary>
        /// 行コレクション：値の配列から行を追加するときは、値を設定した行を追加する
        /// （Monoは空の行を追加してから値を設定するため、追加中の値がCellValueChangedで編集として処理される）
        /// </summary>
        private class RowCollection : DataGridViewRowCollection
        {
            public RowCollection(DataGridView dgv) : base(dgv) { }

            /// <summary>
            /// Clones RowTemplate, fills its cells from values, then adds the finished row through
            /// the base Add(DataGridViewRow) and returns its index.
            /// </summary>
            public override int Add(params object[] values)
            {
                DataGridViewRow row = (DataGridViewRow)DataGridView.RowTemplate.Clone();
                row.CreateCells(DataGridView, values);
                return Add(row);
            }
        }

        /// <summary>
        /// 行コレクションを作成する
        /// </summary>
        protected override DataGridViewRowCollection CreateRowsInstance()
        {
            // The base grid calls this to create its Rows collection, which puts the overridden
            // Add in use.
            return new RowCollection(this);
        }

        /// <summary>
        /// 指定したプロパティの状態によってスクロールバーを取得する
        /// </summary>
        /// <param name="horizontal"></param>
        /// <param name="ctl"></param>
        /// <returns></returns>
        private ScrollBar GetScroll(bool horizontal, Control ctl)
        {
            // Searches depth-first from ctl through its child controls and returns the first
            // scroll bar of the requested direction, or null.
            if (ctl != null)
            {
                if (horizontal && ctl is HScrollBar)
                {
                    return (ScrollBar)ctl;
                }
                else if (!horizontal && ctl is VScrollBar)
                {
                    return (ScrollBar)ctl;
                }
                foreach (Control c in ctl.Controls)
                {
                    ScrollBar sb = GetScroll(horizontal, c);
                    if (sb != null)
                    {
                        return sb;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 指定したプロパティの値が変更されたら実行される
        /// </summary>
        /// <param name="e"></param>
        protected override void OnEnabledChanged(System.EventArgs e)
        {
            base.OnEnabledChanged(e);

            // The scroll bars are looked up on each change rather than stored, and each one found
            // takes the grid's Enabled value.
            ScrollBar hSB = GetScroll(true, this);
            ScrollBar vSB = GetScroll(false, this);
            if (hSB != null)
            {
                hSB.Enabled = this.Enabled;
            }
            if (vSB != null)
            {
                vSB.Enabled = this.Enabled;
            }
        }
    }
}
