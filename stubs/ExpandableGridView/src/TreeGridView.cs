// Stands in for the third-party grid controls (ExpandableGridView.dll, namespace TreeGridView): a DataGridView whose
// rows are the nodes of a tree, in node order (a child right after its parent's earlier children), indented in the
// first column; clicking the +/- box in the first column collapses or expands a node's children. Nodes are added expanded.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TreeGridView
{
    /// <summary>
    /// ツリー表示のグリッド
    /// </summary>
    public class TreeGridView : DataGridView
    {
        /// <summary>
        /// 1階層あたりの字下げ幅
        /// </summary>
        internal const int nIndent = 16;

        internal readonly Dictionary<DataGridViewRow, TreeGridNode> DictRowAndNode = new Dictionary<DataGridViewRow, TreeGridNode>();

        public TreeGridView()
        {
            Nodes = new TreeGridNodeCollection(this, null);
        }

        /// <summary>
        /// 最上位のノード
        /// </summary>
        public TreeGridNodeCollection Nodes { get; }

        public ImageList ImageList { get; set; }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0 && e.Button == MouseButtons.Left
                && DictRowAndNode.TryGetValue(Rows[e.RowIndex], out TreeGridNode node) && node.Nodes.Count > 0
                && e.X < node.Level * nIndent)
            {
                node.SetExpanded(!node.IsExpanded);
            }
            base.OnCellMouseClick(e);
        }

        /// <summary>
        /// 読み取り専用の列のセルの読み取り専用を解除した時は、Windowsのグリッドと同じく、列の読み取り専用を解除して
        /// 列の他のセルを読み取り専用にする（Monoのグリッドは列の読み取り専用を優先し、そのセルを編集できない）
        /// </summary>
        protected override void OnCellStateChanged(DataGridViewCellStateChangedEventArgs e)
        {
            DataGridViewCell cell = e.Cell;
            if (!cell.ReadOnly && cell.RowIndex >= 0 && cell.OwningColumn != null && cell.OwningColumn.ReadOnly)
            {
                cell.OwningColumn.ReadOnly = false;
                foreach (DataGridViewRow row in Rows)
                {
                    if (row.Index != cell.RowIndex) row.Cells[cell.ColumnIndex].ReadOnly = true;
                }
            }
            base.OnCellStateChanged(e);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.ColumnIndex != 0 || e.RowIndex < 0 || !DictRowAndNode.TryGetValue(Rows[e.RowIndex], out TreeGridNode node) || node.Nodes.Count < 1) return;
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            var box = new Rectangle(e.CellBounds.X + (node.Level - 1) * nIndent + 3, e.CellBounds.Y + (e.CellBounds.Height - 9) / 2, 8, 8);
            e.Graphics.DrawRectangle(Pens.Gray, box);
            e.Graphics.DrawLine(Pens.Black, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
            if (!node.IsExpanded) e.Graphics.DrawLine(Pens.Black, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
            e.Handled = true;
        }
    }

    /// <summary>
    /// ツリーの列（先頭列）
    /// </summary>
    public class TreeGridColumn : DataGridViewTextBoxColumn
    {
        public Image DefaultNodeImage { get; set; }
    }

    /// <summary>
    /// ツリーのノード（グリッドの1行）
    /// </summary>
    public class TreeGridNode
    {
        internal TreeGridNode(TreeGridView grid, TreeGridNode parent, DataGridViewRow row)
        {
            Parent = parent;
            Row = row;
            Level = parent == null ? 1 : parent.Level + 1;
            Nodes = new TreeGridNodeCollection(grid, this);
        }

        /// <summary>
        /// 子ノード
        /// </summary>
        public TreeGridNodeCollection Nodes { get; }

        internal TreeGridNode Parent { get; }

        internal DataGridViewRow Row { get; }

        internal int Level { get; }

        internal bool IsExpanded { get; private set; } = true;

        /// <summary>
        /// このノードとその子孫（行の並び順）
        /// </summary>
        internal IEnumerable<TreeGridNode> SelfAndDescendants => Enumerable.Repeat(this, 1).Concat(Nodes.SelectMany(n => n.SelfAndDescendants));

        /// <summary>
        /// 子の行を表示・非表示にする（閉じた子孫は閉じたまま）
        /// </summary>
        internal void SetExpanded(bool bExpand)
        {
            IsExpanded = bExpand;
            foreach (TreeGridNode child in Nodes) child.SetVisible(bExpand);
        }

        private void SetVisible(bool bVisible)
        {
            Row.Visible = bVisible;
            foreach (TreeGridNode child in Nodes) child.SetVisible(bVisible && IsExpanded);
        }
    }

    /// <summary>
    /// ノードの集まり
    /// </summary>
    public class TreeGridNodeCollection : IEnumerable<TreeGridNode>
    {
        private readonly TreeGridView _grid;
        private readonly TreeGridNode _owner;
        private readonly List<TreeGridNode> _nodes = new List<TreeGridNode>();

        internal TreeGridNodeCollection(TreeGridView grid, TreeGridNode owner)
        {
            _grid = grid;
            _owner = owner;
        }

        internal int Count => _nodes.Count;

        /// <summary>
        /// セルの値を持つノードを末尾に追加し、その行を親の子孫の行の後ろに挿入する
        /// </summary>
        public TreeGridNode Add(params object[] cellValues)
        {
            TreeGridNode last = _nodes.Count > 0 ? _nodes.Last().SelfAndDescendants.Last() : _owner;
            int index = last != null ? last.Row.Index + 1 : (_grid.AllowUserToAddRows ? _grid.NewRowIndex : _grid.Rows.Count);
            _grid.Rows.Insert(index, cellValues);
            var node = new TreeGridNode(_grid, _owner, _grid.Rows[index]);
            node.Row.Cells[0].Style.Padding = new Padding(node.Level * TreeGridView.nIndent, 0, 0, 0);
            if (_owner != null) node.Row.Visible = _owner.Row.Visible && _owner.IsExpanded;
            _nodes.Add(node);
            _grid.DictRowAndNode[node.Row] = node;
            return node;
        }

        /// <summary>
        /// ノードとその行を全て削除する
        /// </summary>
        public void Clear()
        {
            foreach (TreeGridNode node in _nodes.SelectMany(n => n.SelfAndDescendants).ToList())
            {
                _grid.DictRowAndNode.Remove(node.Row);
                _grid.Rows.Remove(node.Row);
            }
            _nodes.Clear();
        }

        public IEnumerator<TreeGridNode> GetEnumerator() => _nodes.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
