// Stand-in for AutoCAD Architecture/Civil 3D property data (Autodesk.Aec.PropertyData.*): property-set
// definitions kept in the drawing's dictionary, and property sets attached to objects holding one value
// per property. Automatic properties are worked out from the object they are attached to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Aec.PropertyData
{
    /// <summary>
    /// プロパティのデータ型
    /// </summary>
    public enum DataType
    {
        Integer = 0,
        Real = 1,
        Text = 2,
        TrueFalse = 3,
        AutoIncrement = 4,
    }
}

namespace Autodesk.Aec.PropertyData.DatabaseServices
{
    /// <summary>
    /// 図面のプロパティセット定義の辞書
    /// </summary>
    public class DictionaryPropertySetDefinitions : Autodesk.Aec.DatabaseServices.Dictionary
    {
        public DictionaryPropertySetDefinitions(Database database) { Db = database; }

        private IEnumerable<PropertySetDefinition> Alive => Db.PropertySetDefinitions.Where(d => !d.IsErased);

        private PropertySetDefinition Find(string name) => Alive.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// 名前の定義の ID(ない名前は例外)
        /// </summary>
        public ObjectId GetAt(string name) => (Find(name) ?? throw new ArgumentException("eKeyNotFound: " + name)).ObjectId;

        public bool Has(string name, Transaction trans) => Find(name) != null;

        /// <summary>
        /// 定義の名前
        /// </summary>
        public StringCollection NamesInUse
        {
            get
            {
                StringCollection names = new StringCollection();
                names.AddRange(Alive.Select(d => d.Name).ToArray());
                return names;
            }
        }

        /// <summary>
        /// 定義の ID
        /// </summary>
        public ObjectIdCollection Records => new ObjectIdCollection(Alive.Select(d => d.ObjectId));

        /// <summary>
        /// 定義を名前で登録する(トランザクションを確定しなければ取り消される)
        /// </summary>
        public void AddNewRecord(string name, PropertySetDefinition newRecord)
        {
            if (Find(name) != null) throw new ArgumentException("eDuplicateRecordName: " + name);
            newRecord.Name = name;
            Db.Add(newRecord);
            Db.PropertySetDefinitions.Add(newRecord);
            Db.Undoable(() => Db.PropertySetDefinitions.Remove(newRecord));
        }
    }

    /// <summary>
    /// プロパティセット定義
    /// </summary>
    public class PropertySetDefinition : DBObject
    {
        private List<string> AppliesTo = new List<string>();

        public PropertySetDefinition() { Definitions = new PropertyDefinitionCollection(this); }

        internal string Name;

        public PropertyDefinitionCollection Definitions { get; }

        /// <summary>
        /// 適用先のクラス名(空ならすべてのオブジェクト)
        /// </summary>
        public StringCollection AppliesToFilter
        {
            get
            {
                StringCollection names = new StringCollection();
                names.AddRange(AppliesTo.ToArray());
                return names;
            }
        }

        public void SetAppliesToFilter(StringCollection filter, bool appliesToAll)
        {
            List<string> old = AppliesTo;
            AppliesTo = appliesToAll ? new List<string>() : filter.Cast<string>().Distinct().ToList();
            Db?.Undoable(() => AppliesTo = old);
        }

        /// <summary>
        /// このオブジェクトに付けられるか
        /// </summary>
        internal bool AppliesToObject(DBObject obj) => AppliesTo.Count == 0 || AppliesTo.Contains(obj.GetRXClass().Name);

        /// <summary>
        /// 表示順は AutoCAD のプロパティ パレットだけが使い、スタンドインには表示するパレットがない
        /// </summary>
        public void SetDisplayOrder(PropertyDefinition propertyDefinition, int order) { }

        /// <summary>
        /// スタンドインの図面には標準スタイルがないため、変える設定はない
        /// </summary>
        public void SetToStandard(Database database) { }

        /// <summary>
        /// スタンドインの図面には既定値の設定がないため、変える設定はない
        /// </summary>
        public void SubSetDatabaseDefaults(Database database) { }
    }

    /// <summary>
    /// プロパティ定義の集まり(プロパティの ID は順番)
    /// </summary>
    public class PropertyDefinitionCollection : IEnumerable<PropertyDefinition>
    {
        private readonly PropertySetDefinition Owner;
        private readonly List<PropertyDefinition> Items = new List<PropertyDefinition>();

        internal PropertyDefinitionCollection(PropertySetDefinition owner) { Owner = owner; }

        public int Count => Items.Count;

        public PropertyDefinition this[int index] => Items[index];

        public int Add(PropertyDefinition value)
        {
            Items.Add(value);
            Owner.Db?.Undoable(() => Items.Remove(value));
            return Items.Count - 1;
        }

        /// <summary>
        /// 名前の位置(ない名前は -1)
        /// </summary>
        public int IndexOf(string name) => Items.FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<PropertyDefinition> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// プロパティ定義
    /// </summary>
    public class PropertyDefinition : IDisposable
    {
        public PropertyDefinition() { }

        public string Name { get; set; }

        public DataType DataType { get; set; } = DataType.Text;

        /// <summary>
        /// 新しいプロパティセットでの値
        /// </summary>
        public object DefaultData { get; set; }

        /// <summary>
        /// 値をオブジェクトから自動で得るか
        /// </summary>
        public bool Automatic { get; private set; }

        /// <summary>
        /// 自動プロパティの取得元の名前
        /// </summary>
        internal string Source = "";

        /// <summary>
        /// 自動プロパティにする(取得元は PropertyDataServices.FindAutomaticSourceNames の名前)
        /// </summary>
        public void SetAutomaticData(string objectType, string sourceName)
        {
            // The objectType argument is ignored here, so the value comes from sourceName on any
            // object the set is attached to; AutoCAD ties the automatic source to that object
            // type.
            Automatic = true;
            Source = sourceName;
        }

        /// <summary>
        /// スタンドインの図面には標準スタイルがないため、変える設定はない
        /// </summary>
        public void SetToStandard(Database database) { }

        /// <summary>
        /// スタンドインの図面には既定値の設定がないため、変える設定はない
        /// </summary>
        public void SubSetDatabaseDefaults(Database database) { }

        /// <summary>
        /// 定義は持ち主の定義と一緒に図面に残るため、ここで解放するものはない
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// 値をデータ型に合わせる(合わない値は例外)
        /// </summary>
        internal object Convert(object value)
        {
            if (value == null) return null;
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (DataType)
            {
                case DataType.Real: return System.Convert.ToDouble(value, inv);
                case DataType.Integer:
                // AutoIncrement values are only converted to int in this stub; unlike AutoCAD,
                // nothing numbers the objects in sequence.
                case DataType.AutoIncrement: return System.Convert.ToInt32(value, inv);
                case DataType.TrueFalse: return System.Convert.ToBoolean(value, inv);
                default: return System.Convert.ToString(value, inv);
            }
        }
    }

    /// <summary>
    /// オブジェクトに付いたプロパティセット
    /// </summary>
    public class PropertySet : DBObject
    {
        internal PropertySetDefinition Definition;
        internal DBObject Owner;
        private readonly Dictionary<int, object> Values = new Dictionary<int, object>();

        internal PropertySet(PropertySetDefinition definition, DBObject owner)
        {
            Definition = definition;
            Owner = owner;
            for (int i = 0; i < definition.Definitions.Count; i++)
            {
                // 型に合わない既定値は値なしで始める
                try { Values[i] = definition.Definitions[i].Convert(definition.Definitions[i].DefaultData); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 付いているオブジェクト
        /// </summary>
        public ObjectId ObjectAttachedTo => Owner.ObjectId;

        public PropertySetDataCollection PropertySetData => new PropertySetDataCollection(Enumerable.Range(0, Definition.Definitions.Count).Select(GetPropertySetDataAt));

        public PropertySetData GetPropertySetDataAt(int id) => new PropertySetData(this, id);

        public PropertyValueUnitPair GetValueAndUnitAt(int id) => new PropertyValueUnitPair(GetValue(id));

        /// <summary>
        /// プロパティ名の ID(ない名前は例外)
        /// </summary>
        public int PropertyNameToId(string name)
        {
            int id = Definition.Definitions.IndexOf(name);
            if (id < 0) throw new ArgumentException("eKeyNotFound: " + name);
            return id;
        }

        public string PropertyIdToName(int id) => Definition.Definitions[id].Name;

        /// <summary>
        /// 値を設定する(データ型に合わせる。自動プロパティの値はオブジェクトから得るため変わらない)
        /// </summary>
        public void SetAt(int id, object value)
        {
            PropertyDefinition pd = Definition.Definitions[id];
            if (pd.Automatic) return;
            Values.TryGetValue(id, out object old);
            Values[id] = pd.Convert(value);
            Db?.Undoable(() => Values[id] = old);
        }

        /// <summary>
        /// 値(自動プロパティはオブジェクトから得る)
        /// </summary>
        internal object GetValue(int id)
        {
            PropertyDefinition pd = Definition.Definitions[id];
            if (pd.Automatic) return PropertyDataServices.AutomaticValue(Owner, pd.Source);
            Values.TryGetValue(id, out object value);
            return value;
        }
    }

    /// <summary>
    /// プロパティセットの値の集まり
    /// </summary>
    public class PropertySetDataCollection : IEnumerable<PropertySetData>
    {
        private readonly List<PropertySetData> Items;

        internal PropertySetDataCollection(IEnumerable<PropertySetData> items) { Items = items.ToList(); }

        public IEnumerator<PropertySetData> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// プロパティセットの一つのプロパティの値
    /// </summary>
    public class PropertySetData
    {
        private readonly PropertySet Owner;

        internal PropertySetData(PropertySet owner, int id)
        {
            Owner = owner;
            Id = id;
        }

        public int Id { get; }

        public DataType DataType => Owner.Definition.Definitions[Id].DataType;

        public object GetData() => Owner.GetValue(Id);
    }

    /// <summary>
    /// 値と単位(スタンドインの値は単位を持たない)
    /// </summary>
    public class PropertyValueUnitPair
    {
        internal PropertyValueUnitPair(object value) { Value = value; }

        public object Value { get; }
    }

    /// <summary>
    /// プロパティセットの付け外しと検索
    /// </summary>
    public static class PropertyDataServices
    {
        /// <summary>
        /// 自動プロパティの取得元(どの図形にもある)
        /// </summary>
        private static readonly string[] AutomaticSources = { "オブジェクト ID", "オブジェクト タイプ", "ハンドル", "レイヤ", "色" };

        private static IEnumerable<PropertySet> Sets(DBObject obj) => obj.PropertySets.Where(s => !s.IsErased && !s.Definition.IsErased);

        /// <summary>
        /// 定義を使うすべてのプロパティセット
        /// </summary>
        public static ObjectIdCollection GetAllPropertySetsUsingDefinition(ObjectId setDefinitionId, bool includeStyles)
        {
            // The includeStyles argument is ignored: only sets attached to non-erased entities are
            // returned, whereas AutoCAD, with includeStyles true, also returns sets attached to
            // styles.
            Database db = setDefinitionId.Object?.Db;
            IEnumerable<PropertySet> sets = db == null ? Enumerable.Empty<PropertySet>()
                : db.Entities.Where(e => !e.IsErased).SelectMany(Sets).Where(s => s.Definition == setDefinitionId.Object);
            return new ObjectIdCollection(sets.Select(s => s.ObjectId));
        }

        /// <summary>
        /// オブジェクトに付いた、定義のプロパティセット(なければ Null)
        /// </summary>
        public static ObjectId GetPropertySet(DBObject dbObject, ObjectId setDefinitionId)
            => Sets(dbObject).FirstOrDefault(s => s.Definition == setDefinitionId.Object)?.ObjectId ?? ObjectId.Null;

        /// <summary>
        /// オブジェクトに付いたプロパティセットの定義
        /// </summary>
        public static ObjectIdCollection GetPropertySetDefinitionsUsed(DBObject dbObject)
            => new ObjectIdCollection(Sets(dbObject).Select(s => s.Definition.ObjectId));

        /// <summary>
        /// 定義のプロパティセットを付ける(適用先でないオブジェクト、ロックされたレイヤ上の図形には付けられない)
        /// </summary>
        public static void AddPropertySet(DBObject dbObject, ObjectId setDefinitionId)
        {
            if (!(setDefinitionId.Object is PropertySetDefinition def)) throw new ArgumentException("eInvalidInput");
            if (GetPropertySet(dbObject, setDefinitionId) != ObjectId.Null) return;
            if (!def.AppliesToObject(dbObject)) throw new InvalidOperationException("eNotApplicable: " + dbObject.GetRXClass().Name);
            dbObject.UpgradeOpen();
            PropertySet set = dbObject.Db.Add(new PropertySet(def, dbObject));
            dbObject.PropertySets.Add(set);
            dbObject.Db.Undoable(() => dbObject.PropertySets.Remove(set));
        }

        /// <summary>
        /// 定義のプロパティセットを外す
        /// </summary>
        public static void RemovePropertySet(DBObject dbObject, ObjectId setDefinitionId)
        {
            ObjectId setId = GetPropertySet(dbObject, setDefinitionId);
            if (setId == ObjectId.Null) return;
            dbObject.UpgradeOpen();
            setId.Object.Erase();
        }

        /// <summary>
        /// クラス名の図形で使える自動プロパティの取得元
        /// </summary>
        public static string[] FindAutomaticSourceNames(string objectType, Database database)
            => Autodesk.AutoCAD.Runtime.RXClass.IsEntityClass(objectType) ? (string[])AutomaticSources.Clone() : new string[0];

        /// <summary>
        /// 自動プロパティの値
        /// </summary>
        internal static object AutomaticValue(DBObject obj, string source)
        {
            Entity ent = obj as Entity;
            // Only the five names in AutomaticSources give a value in this stub, and every entity
            // class offers the same five; any other source gives null, whereas AutoCAD offers
            // sources that depend on the class, such as area or length.
            switch (Array.IndexOf(AutomaticSources, source))
            {
                case 0: return obj.ObjectId.ToString();
                case 1: return obj.GetRXClass().DxfName;
                case 2: return obj.Handle.ToString();
                case 3: return ent?.Layer;
                case 4: return ent?.ColorName;
                default: return null;
            }
        }
    }
}
