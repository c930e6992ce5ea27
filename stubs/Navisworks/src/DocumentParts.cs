// Stand-in for Navisworks: the document parts (models with their colour/transparency overrides, the current selection
// and its change event, hyperlinks), held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Navisworks.Api.DocumentParts
{
    /// <summary>
    /// ドキュメントのモデル
    /// </summary>
    public class DocumentModels : IEnumerable<Model>
    {
        internal readonly List<Model> List = new List<Model>();

        internal DocumentModels() { }

        public int Count => List.Count;

        /// <summary>
        /// 全モデルの全アイテム（ルートを含む、階層順）
        /// </summary>
        public IEnumerable<ModelItem> RootItemDescendantsAndSelf => List.SelectMany(m => m.RootItem.DescendantsAndSelf);

        /// <summary>
        /// 上書きした色と透明度を全て元に戻す
        /// </summary>
        public void ResetAllPermanentMaterials()
        {
            foreach (ModelItem item in RootItemDescendantsAndSelf)
            {
                // In this stub every item has a ModelGeometry, including the file root, unlike
                // Navisworks, where ModelItem.Geometry is null for an item without geometry.
                item.Geometry.PermanentColor = null;
                item.Geometry.PermanentTransparency = 0;
            }
        }

        /// <summary>
        /// アイテム（と子孫）の色を上書きする
        /// </summary>
        public void OverridePermanentColor(IEnumerable<ModelItem> items, Color color)
        {
            foreach (ModelItem item in items.SelectMany(i => i.DescendantsAndSelf))
                item.Geometry.PermanentColor = color;
        }

        /// <summary>
        /// アイテム（と子孫）の透明度（0～1）を上書きする
        /// </summary>
        public void OverridePermanentTransparency(IEnumerable<ModelItem> items, double transparency)
        {
            foreach (ModelItem item in items.SelectMany(i => i.DescendantsAndSelf))
                item.Geometry.PermanentTransparency = transparency;
        }

        public IEnumerator<Model> GetEnumerator() => List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// 現在の選択
    /// </summary>
    public class DocumentCurrentSelection
    {
        private readonly List<ModelItem> _items = new List<ModelItem>();

        internal DocumentCurrentSelection() { }

        /// <summary>
        /// 選択が変わった時
        /// </summary>
        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// 選択中のアイテム（写し）
        /// </summary>
        public ModelItemCollection SelectedItems
        {
            get
            {
                var items = new ModelItemCollection();
                items.AddRange(_items);
                return items;
            }
        }

        public void Clear() => Set(Enumerable.Empty<ModelItem>());

        /// <summary>
        /// 選択をアイテムで置き換える
        /// </summary>
        public void CopyFrom(IEnumerable<ModelItem> items) => Set(items);

        private void Set(IEnumerable<ModelItem> items)
        {
            List<ModelItem> newItems = items.Distinct().ToList();
            if (newItems.SequenceEqual(_items)) return;
            _items.Clear();
            _items.AddRange(newItems);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// アイテムのハイパーリンク（COMブリッジのURL上書きと同じもの）
    /// </summary>
    public class DocumentHyperlinks
    {
        internal DocumentHyperlinks() { }

        public HyperlinkCollection GetHyperlinks(ModelItem item)
        {
            var links = new HyperlinkCollection();
            foreach (Hyperlink link in item.Links) links.Add(link);
            return links;
        }

        public void SetHyperlinks(ModelItem item, HyperlinkCollection links) => item.SetLinks(links);

        public void DeleteHyperlinks(ModelItem item) => item.SetLinks(Enumerable.Empty<Hyperlink>());
    }
}
