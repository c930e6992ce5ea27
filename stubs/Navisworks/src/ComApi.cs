// Stand-in for Navisworks: the COM API and its bridge (Autodesk.Navisworks.Api.ComApi, .Interop.ComApi) for the items'
// URL overrides. The COM interfaces are plain .NET interfaces; their objects (Autodesk.Navisworks.Internal) are managed
// objects working on the same hyperlinks as Document.Hyperlinks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Autodesk.Navisworks.Internal;

namespace Autodesk.Navisworks.Api.ComApi
{
    /// <summary>
    /// .NET API と COM API の橋渡し
    /// </summary>
    public static class ComApiBridge
    {
        public static InwOpState10 State { get; } = new NwOpState();

        public static InwOaPath ToInwOaPath(ModelItem item) => new NwOaPath(new[] { item });

        public static InwOpSelection ToInwOpSelection(ModelItemCollection items) => new NwOaPath(items);
    }
}

namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    /// <summary>
    /// ObjectFactory で作るオブジェクトの種類
    /// </summary>
    public enum nwEObjectType
    {
        eObjectType_nwOaURL = 1,
        eObjectType_nwOaURLOverride = 2,
    }

    public interface InwOaPath { }

    public interface InwOpSelection { }

    public interface InwURL2
    {
        string name { get; set; }

        string URL { get; set; }

        string CategoryInternalName { get; }

        void SetCategory(string category, string internalName);
    }

    public interface InwURLColl : IEnumerable
    {
        void Add(object url);
    }

    public interface InwURLOverride
    {
        InwURLColl URLs();
    }

    public interface InwOpState10
    {
        /// <summary>
        /// アイテムのURL上書き（リンクの写し）
        /// </summary>
        InwURLOverride GetOverrideURL(InwOaPath path, object reserved);

        object ObjectFactory(nwEObjectType objectType, object reserved1, object reserved2);

        /// <summary>
        /// 選択中の各アイテムのリンクを上書きの内容で置き換える
        /// </summary>
        void SetOverrideURL(InwOpSelection selection, InwURLOverride urlOverride);

        bool URLsEnabled { get; set; }
    }
}

namespace Autodesk.Navisworks.Internal
{
    /// <summary>
    /// COM の状態オブジェクト
    /// </summary>
    internal class NwOpState : InwOpState10
    {
        public bool URLsEnabled { get; set; }

        public InwURLOverride GetOverrideURL(InwOaPath path, object reserved)
        {
            var urlOverride = new NwURLOverride();
            foreach (Hyperlink link in ((NwOaPath)path).Items.Single().Links)
                urlOverride.URLs().Add(new NwURL { name = link.Name, URL = link.URL, Category = link.Category, CategoryInternalName = link.CategoryInternalName });
            return urlOverride;
        }

        public object ObjectFactory(nwEObjectType objectType, object reserved1, object reserved2)
        {
            switch (objectType)
            {
                case nwEObjectType.eObjectType_nwOaURL: return new NwURL();
                case nwEObjectType.eObjectType_nwOaURLOverride: return new NwURLOverride();
                // Only the URL and URL-override object types can be created in this stub, and any
                // other type throws ArgumentException, unlike the Navisworks COM API, whose
                // ObjectFactory also creates many other object kinds such as property vectors and
                // properties.
                default: throw new ArgumentException("objectType: " + objectType);
            }
        }

        public void SetOverrideURL(InwOpSelection selection, InwURLOverride urlOverride)
        {
            List<Hyperlink> links = urlOverride.URLs().Cast<NwURL>()
                .Select(u => new Hyperlink(u.name, u.URL, u.Category, u.CategoryInternalName)).ToList();
            foreach (ModelItem item in ((NwOaPath)selection).Items) item.SetLinks(links);
        }
    }

    /// <summary>
    /// アイテムへのパス・アイテムの選択
    /// </summary>
    internal class NwOaPath : InwOaPath, InwOpSelection
    {
        public readonly List<ModelItem> Items;

        public NwOaPath(IEnumerable<ModelItem> items) { Items = items.ToList(); }
    }

    internal class NwURL : InwURL2
    {
        public string name { get; set; }

        public string URL { get; set; }

        public string Category { get; set; }

        public string CategoryInternalName { get; set; }

        public void SetCategory(string category, string internalName)
        {
            Category = category;
            CategoryInternalName = internalName;
        }
    }

    internal class NwURLOverride : InwURLOverride
    {
        private readonly NwURLColl _urls = new NwURLColl();

        public InwURLColl URLs() => _urls;
    }

    internal class NwURLColl : List<NwURL>, InwURLColl
    {
        public void Add(object url) => base.Add((NwURL)url);
    }
}
