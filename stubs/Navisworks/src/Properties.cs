// Stand-in for Navisworks: property categories, properties and their values (VariantData), held in memory.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// アイテムのプロパティカテゴリ
    /// </summary>
    public class PropertyCategoryCollection : IEnumerable<PropertyCategory>
    {
        internal readonly List<PropertyCategory> List = new List<PropertyCategory>();

        internal PropertyCategoryCollection() { }

        public PropertyCategory FindCategoryByName(string name) => List.FirstOrDefault(c => c.Name == name);

        public PropertyCategory FindCategoryByDisplayName(string displayName) => List.FirstOrDefault(c => c.DisplayName == displayName);

        public DataProperty FindPropertyByName(string categoryName, string propertyName)
            => FindCategoryByName(categoryName)?.Properties.FirstOrDefault(p => p.Name == propertyName);

        public IEnumerator<PropertyCategory> GetEnumerator() => List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// プロパティカテゴリ
    /// </summary>
    public class PropertyCategory
    {
        private readonly List<DataProperty> _properties = new List<DataProperty>();

        internal PropertyCategory(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public IEnumerable<DataProperty> Properties => _properties;

        internal void Add(DataProperty property) => _properties.Add(property);
    }

    /// <summary>
    /// プロパティ
    /// </summary>
    public class DataProperty
    {
        internal DataProperty(string name, string displayName, VariantData value)
        {
            Name = name;
            DisplayName = displayName;
            Value = value;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public VariantData Value { get; }
    }

    /// <summary>
    /// プロパティの値（文字列・実数・整数）
    /// </summary>
    public class VariantData
    {
        private readonly object _value;

        private VariantData(object value) { _value = value; }

        public static VariantData FromDisplayString(string value) => new VariantData(value ?? "");

        public bool IsDisplayString => _value is string;

        public bool IsAnyDouble => _value is double;

        public bool IsInt32 => _value is int;

        public string ToDisplayString() => System.Convert.ToString(_value, CultureInfo.CurrentCulture);

        public double ToAnyDouble() => (double)_value;

        public int ToInt32() => (int)_value;
    }

    /// <summary>
    /// カテゴリの内部名
    /// </summary>
    public static class PropertyCategoryNames
    {
        /// <summary>
        /// 「Item」カテゴリ
        /// </summary>
        public static string Item => "LcOaNode";
    }

    /// <summary>
    /// プロパティの内部名
    /// </summary>
    public static class DataPropertyNames
    {
        /// <summary>
        /// アイテムの種類（DXF名）
        /// </summary>
        public static string ItemType => "LcOaSceneBaseClassUserName";
    }
}
