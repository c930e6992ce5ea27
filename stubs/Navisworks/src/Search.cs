// Stand-in for Navisworks: Search over the document's items with its scope (Selection) and conditions, the database
// transactions (a transaction that is not committed puts the hyperlinks back), colours and hyperlinks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// 検索
    /// </summary>
    public class Search
    {
        /// <summary>
        /// 検索範囲
        /// </summary>
        public Selection Selection { get; } = new Selection();

        public SearchConditionCollection SearchConditions { get; } = new SearchConditionCollection();

        /// <summary>
        /// 検索範囲のアイテム（と子孫）のうち、条件を全て（false なら1つでも）満たすもの
        /// </summary>
        public ModelItemCollection FindAll(Document document, bool matchAllConditions)
        {
            var found = new ModelItemCollection();
            IEnumerable<ModelItem> scope = Selection.IsAll ? document.Models.RootItemDescendantsAndSelf : Enumerable.Empty<ModelItem>();
            found.AddRange(scope.Where(i => SearchConditions.Count == 0
                || (matchAllConditions ? SearchConditions.All(c => c.Match(i)) : SearchConditions.Any(c => c.Match(i)))));
            return found;
        }
    }

    /// <summary>
    /// 検索範囲
    /// </summary>
    public class Selection
    {
        internal bool IsAll { get; private set; }

        /// <summary>
        /// 全てのアイテムを範囲にする
        /// </summary>
        public void SelectAll() => IsAll = true;
    }

    public class SearchConditionCollection : IEnumerable<SearchCondition>
    {
        private readonly List<SearchCondition> _conditions = new List<SearchCondition>();

        internal SearchConditionCollection() { }

        public int Count => _conditions.Count;

        public void Add(SearchCondition condition) => _conditions.Add(condition);

        public IEnumerator<SearchCondition> GetEnumerator() => _conditions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// 検索条件
    /// </summary>
    public class SearchCondition
    {
        internal readonly Func<ModelItem, bool> Match;

        private SearchCondition(Func<ModelItem, bool> match) { Match = match; }

        /// <summary>
        /// 内部名のカテゴリを持つ
        /// </summary>
        public static SearchCondition HasCategoryByName(string name)
            => new SearchCondition(i => i.PropertyCategories.FindCategoryByName(name) != null);

        /// <summary>
        /// 表示名のカテゴリを持つ
        /// </summary>
        public static SearchCondition HasCategoryByDisplayName(string displayName)
            => new SearchCondition(i => i.PropertyCategories.FindCategoryByDisplayName(displayName) != null);
    }

    /// <summary>
    /// データベースの変更の種類
    /// </summary>
    public enum DatabaseChangedAction
    {
        Reset,
    }

    /// <summary>
    /// ドキュメントのデータベース
    /// </summary>
    public class Database
    {
        private readonly Document _doc;

        internal Database(Document doc) { _doc = doc; }

        public NavisworksTransaction BeginTransaction(DatabaseChangedAction action) => new NavisworksTransaction(_doc);
    }

    /// <summary>
    /// トランザクション：Commit せずに Dispose すると、開始時のハイパーリンクに戻す
    /// </summary>
    public class NavisworksTransaction : IDisposable
    {
        private readonly Dictionary<ModelItem, List<Hyperlink>> _dictItemAndLinks;
        private bool _bIsCommitted;

        internal NavisworksTransaction(Document doc)
        {
            _dictItemAndLinks = doc.Models.RootItemDescendantsAndSelf.ToDictionary(i => i, i => i.Links.ToList());
        }

        public void Commit() => _bIsCommitted = true;

        public void Dispose()
        {
            if (_bIsCommitted) return;
            foreach (var kvp in _dictItemAndLinks) kvp.Key.SetLinks(kvp.Value);
            _bIsCommitted = true;
        }
    }

    /// <summary>
    /// 色（各成分 0～1）
    /// </summary>
    public class Color
    {
        public Color(double r, double g, double b)
        {
            R = r;
            G = g;
            B = b;
        }

        public double R { get; }

        public double G { get; }

        public double B { get; }

        public static Color Blue => new Color(0, 0, 1);

        public static Color FromByteRGB(byte r, byte g, byte b) => new Color(r / 255.0, g / 255.0, b / 255.0);

        public override bool Equals(object obj) => obj is Color c && c.R == R && c.G == G && c.B == B;

        public override int GetHashCode() => (R, G, B).GetHashCode();
    }

    /// <summary>
    /// ハイパーリンク
    /// </summary>
    public class Hyperlink
    {
        internal Hyperlink(string name, string url, string category, string categoryInternalName)
        {
            Name = name;
            URL = url;
            Category = category;
            CategoryInternalName = categoryInternalName;
        }

        public string Name { get; }

        internal string URL { get; }

        internal string Category { get; }

        internal string CategoryInternalName { get; }
    }

    public class HyperlinkCollection : IEnumerable<Hyperlink>
    {
        private readonly List<Hyperlink> _links = new List<Hyperlink>();

        public int Count => _links.Count;

        public void Add(Hyperlink link) => _links.Add(link);

        public IEnumerator<Hyperlink> GetEnumerator() => _links.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
