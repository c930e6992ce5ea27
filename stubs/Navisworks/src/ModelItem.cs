// Stand-in for Navisworks: the model tree (Model, ModelItem with its property categories, overridden colour and
// transparency, and hyperlinks) and ModelItemCollection, held in memory.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// 読み込まれた1つのファイル
    /// </summary>
    public class Model
    {
        internal Model(string fileName, ModelItem rootItem)
        {
            FileName = fileName;
            RootItem = rootItem;
        }

        /// <summary>
        /// 読み込んだファイルのパス
        /// </summary>
        public string FileName { get; }

        public ModelItem RootItem { get; }
    }

    /// <summary>
    /// モデルツリーのアイテム
    /// </summary>
    public class ModelItem
    {
        private readonly List<ModelItem> _children = new List<ModelItem>();
        private readonly List<Hyperlink> _links = new List<Hyperlink>();

        /// <summary>
        /// ハイパーリンクのカテゴリ名
        /// </summary>
        internal const string strLinkCategoryName = "LcOaExURLAttribute";

        internal ModelItem(ModelItem parent, string displayName, string classDisplayName)
        {
            Parent = parent;
            DisplayName = displayName;
            ClassDisplayName = classDisplayName;
            parent?._children.Add(this);
        }

        public string DisplayName { get; }

        public string ClassDisplayName { get; }

        public ModelItem Parent { get; }

        public IEnumerable<ModelItem> Children => _children;

        public IEnumerable<ModelItem> Descendants => _children.SelectMany(c => c.DescendantsAndSelf);

        public IEnumerable<ModelItem> DescendantsAndSelf => Enumerable.Repeat(this, 1).Concat(Descendants);

        public PropertyCategoryCollection PropertyCategories { get; } = new PropertyCategoryCollection();

        /// <summary>
        /// 表示（上書きされた色と透明度）
        /// </summary>
        public ModelGeometry Geometry { get; } = new ModelGeometry();

        internal IReadOnlyList<Hyperlink> Links => _links;

        /// <summary>
        /// ハイパーリンクを置き換え、カテゴリ「LcOaExURLAttribute」（リンク名＝URL）を作り直す
        /// </summary>
        internal void SetLinks(IEnumerable<Hyperlink> links)
        {
            List<Hyperlink> newLinks = links.ToList();
            _links.Clear();
            _links.AddRange(newLinks);
            PropertyCategories.List.RemoveAll(c => c.Name == strLinkCategoryName);
            if (_links.Count < 1) return;
            var category = new PropertyCategory(strLinkCategoryName, "ハイパーリンク");
            foreach (Hyperlink link in _links)
                category.Add(new DataProperty("LcOaURLAttributeURL", link.Name, VariantData.FromDisplayString(link.URL)));
            PropertyCategories.List.Add(category);
        }
    }

    /// <summary>
    /// アイテムの表示（上書きされていなければ色は null、透明度は 0）
    /// </summary>
    public class ModelGeometry
    {
        internal ModelGeometry() { }

        public Color PermanentColor { get; internal set; }

        public double PermanentTransparency { get; internal set; }
    }

    /// <summary>
    /// アイテムの集まり
    /// </summary>
    public class ModelItemCollection : IEnumerable<ModelItem>
    {
        private readonly List<ModelItem> _items = new List<ModelItem>();

        public int Count => _items.Count;

        public void Add(ModelItem item) => _items.Add(item);

        public void AddRange(IEnumerable<ModelItem> items) => _items.AddRange(items);

        public bool Contains(ModelItem item) => _items.Contains(item);

        /// <summary>
        /// 含まれるアイテムとその子孫（重複なし）
        /// </summary>
        public IEnumerable<ModelItem> DescendantsAndSelf => _items.SelectMany(i => i.DescendantsAndSelf).Distinct();

        /// <summary>
        /// ドキュメントの中で、含まれるアイテムとその祖先・子孫のどれでもないアイテムに置き換える
        /// </summary>
        public void Invert(Document document)
        {
            var covered = new HashSet<ModelItem>(DescendantsAndSelf);
            foreach (ModelItem item in _items)
                for (ModelItem p = item.Parent; p != null; p = p.Parent) covered.Add(p);
            List<ModelItem> others = document.Models.RootItemDescendantsAndSelf
                .Where(i => !covered.Contains(i) && (i.Parent == null || covered.Contains(i.Parent))).ToList();
            _items.Clear();
            _items.AddRange(others);
        }

        public IEnumerator<ModelItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
