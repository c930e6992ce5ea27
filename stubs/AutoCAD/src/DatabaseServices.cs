// Stand-in for AutoCAD (Autodesk.AutoCAD.DatabaseServices): the in-memory drawing (Database) with its
// objects looked up by handle and ObjectId, the layer table with lock state, and transactions that undo
// their changes when they are disposed without Commit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// オブジェクトを開くモード
    /// </summary>
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
    }

    /// <summary>
    /// 選択フィルタで使う DXF グループコード
    /// </summary>
    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        LayerName = 8,
    }

    /// <summary>
    /// 交点を求める範囲
    /// </summary>
    public enum Intersect
    {
        OnBothOperands = 0,
    }

    /// <summary>
    /// 図面内でオブジェクトを識別するハンドル(16 進で表す)
    /// </summary>
    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }

        /// <summary>
        /// This is internal here, so a plug-in cannot read it; AutoCAD's Handle exposes Value
        /// publicly.
        /// </summary>
        internal long Value { get; }

        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle h && Equals(h);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X");
    }

    /// <summary>
    /// 開いている図面内のオブジェクトを指す ID
    /// </summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal ObjectId(DBObject obj) { Object = obj; }

        internal DBObject Object { get; }

        public static ObjectId Null => default(ObjectId);

        /// <summary>
        /// 指すオブジェクトのクラス情報
        /// </summary>
        public RXClass ObjectClass => Object?.GetRXClass();

        public bool Equals(ObjectId other) => ReferenceEquals(Object, other.Object);
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => Object == null ? 0 : RuntimeHelpers.GetHashCode(Object);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + (Object?.HandleValue ?? 0) + ")";
    }

    /// <summary>
    /// 選択フィルタの一項目：DXF グループコードと値
    /// </summary>
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = typeCode;
            Value = value;
        }

        /// <summary>
        /// TypeCode and Value are internal here, while AutoCAD's TypedValue exposes both publicly.
        /// </summary>
        internal int TypeCode { get; }
        internal object Value { get; }
    }

    /// <summary>
    /// 図面に保存されるオブジェクトの基底
    /// </summary>
    public class DBObject : RXObject, IDisposable
    {
        internal Database Db;
        internal long HandleValue;
        internal bool IsErased;

        /// <summary>
        /// このオブジェクトに付いているプロパティセット
        /// </summary>
        internal readonly List<PropertySet> PropertySets = new List<PropertySet>();

        public Handle Handle => new Handle(HandleValue);

        public ObjectId ObjectId => Db == null ? ObjectId.Null : new ObjectId(this);

        /// <summary>
        /// COM からみたオブジェクト(スタンドインでは同じ値を返す管理オブジェクト)
        /// </summary>
        public object AcadObject => CreateAcadObject();

        internal virtual object CreateAcadObject() => null;

        /// <summary>
        /// 削除する(トランザクションを確定しなければ元に戻る)
        /// </summary>
        public void Erase()
        {
            // No open-for-write check is made, so an object obtained ForRead can still be erased;
            // AutoCAD throws eNotOpenForWrite in that case.
            bool bOld = IsErased;
            IsErased = true;
            Db?.Undoable(() => IsErased = bOld);
        }

        /// <summary>
        /// 書き込み用に開き直す(ロックされたレイヤ上の図形は書き込めない)
        /// </summary>
        public void UpgradeOpen()
        {
            (this as Entity)?.CheckWritable();
        }

        /// <summary>
        /// 図面に入ったオブジェクトは図面が持ち続けるため、ここで解放するものはない
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// 図面(オブジェクト、レイヤ、プロパティセット定義)
    /// </summary>
    public class Database
    {
        private readonly Dictionary<long, DBObject> Objects = new Dictionary<long, DBObject>();
        private readonly Stack<List<Action>> UndoLists = new Stack<List<Action>>();
        private long NextHandle = 1;

        internal Database(string fileName)
        {
            Filename = fileName ?? "";
            TransactionManager = new TransactionManager(this);
        }

        /// <summary>
        /// 図形(読み込んだ順)
        /// </summary>
        internal readonly List<Entity> Entities = new List<Entity>();

        /// <summary>
        /// プロパティセット定義(辞書に登録した順)
        /// </summary>
        internal readonly List<PropertySetDefinition> PropertySetDefinitions = new List<PropertySetDefinition>();

        internal LayerTable Layers { get; private set; }

        /// <summary>
        /// 図面ファイルのパス(名前のない図面は空)
        /// </summary>
        public string Filename { get; internal set; }

        public TransactionManager TransactionManager { get; }

        public ObjectId LayerTableId => Layers.ObjectId;

        /// <summary>
        /// 今の空間(スタンドインの図面はモデル空間だけ)
        /// </summary>
        public ObjectId CurrentSpaceId => (ModelSpace ?? (ModelSpace = Add(new BlockTableRecord()))).ObjectId;

        private BlockTableRecord ModelSpace;

        /// <summary>
        /// ハンドルからオブジェクト ID を得る。図面にないハンドルは例外
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (!Objects.TryGetValue(objHandle.Value, out DBObject obj))
                throw new ArgumentException("eUnknownHandle: " + objHandle);
            return obj.ObjectId;
        }

        /// <summary>
        /// オブジェクトを図面に入れる(handle が 0 なら新しいハンドルを振る)
        /// </summary>
        internal T Add<T>(T obj, long handle = 0) where T : DBObject
        {
            obj.Db = this;
            obj.HandleValue = handle != 0 ? handle : NextHandle;
            NextHandle = Math.Max(NextHandle, obj.HandleValue + 1);
            Objects[obj.HandleValue] = obj;
            return obj;
        }

        /// <summary>
        /// 名前のレイヤを得る(なければ作る)
        /// </summary>
        internal LayerTableRecord GetLayer(string name)
        {
            if (Layers == null) Layers = Add(new LayerTable());
            LayerTableRecord lyr = Layers.Find(name);
            if (lyr == null)
            {
                lyr = Add(new LayerTableRecord { Name = name });
                Layers.Records.Add(lyr);
            }
            return lyr;
        }

        /// <summary>
        /// 開いているトランザクションに、変更を戻す処理を記録する
        /// </summary>
        internal void Undoable(Action undo)
        {
            if (UndoLists.Count > 0) UndoLists.Peek().Add(undo);
        }

        internal void BeginUndo() => UndoLists.Push(new List<Action>());

        /// <summary>
        /// トランザクションの終わり：確定なら外側のトランザクションに引き継ぎ、中止なら新しい順に戻す
        /// </summary>
        internal void EndUndo(bool bCommit)
        {
            List<Action> undos = UndoLists.Pop();
            if (bCommit)
            {
                if (UndoLists.Count > 0) UndoLists.Peek().AddRange(undos);
                return;
            }
            for (int i = undos.Count - 1; i >= 0; i--) undos[i]();
        }
    }

    /// <summary>
    /// トランザクションの開始
    /// </summary>
    public class TransactionManager
    {
        private readonly Database Db;

        internal TransactionManager(Database db) { Db = db; }

        public Transaction StartTransaction() => new Transaction(Db);
    }

    /// <summary>
    /// トランザクション：Commit せずに Dispose すると、その間の変更を元に戻す
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Database Db;
        private bool bEnded;

        internal Transaction(Database db)
        {
            Db = db;
            Db.BeginUndo();
        }

        /// <summary>
        /// オブジェクトを開く
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = id.Object;
            if (obj == null) throw new ArgumentNullException(nameof(id), "eNullObjectId");
            if (obj.IsErased) throw new InvalidOperationException("eWasErased");
            if (mode == OpenMode.ForWrite) obj.UpgradeOpen();
            return obj;
        }

        /// <summary>
        /// 新しいオブジェクトをトランザクションに知らせる(元に戻す処理は図面に入れたときに記録済み)
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }

        public void Commit() => End(true);

        public void Dispose() => End(false);

        private void End(bool bCommit)
        {
            if (bEnded) return;
            bEnded = true;
            Db.EndUndo(bCommit);
        }
    }

    /// <summary>
    /// オブジェクト ID の集まり
    /// </summary>
    public class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> Ids;

        /// <summary>
        /// This stub can only be constructed internally, whereas AutoCAD's ObjectIdCollection has
        /// public constructors and Add, so a plug-in cannot build one with this stub.
        /// </summary>
        internal ObjectIdCollection(IEnumerable<ObjectId> ids) { Ids = ids.ToList(); }

        public int Count => Ids.Count;

        public bool Contains(ObjectId value) => Ids.Contains(value);

        public IEnumerator GetEnumerator() => Ids.GetEnumerator();
    }

    /// <summary>
    /// オブジェクトの集まり(分解した図形など、図面に入っていないもの)
    /// </summary>
    public class DBObjectCollection : IEnumerable
    {
        internal readonly List<DBObject> Items = new List<DBObject>();

        public DBObjectCollection() { }

        public int Count => Items.Count;

        public DBObject this[int index] => Items[index];

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>
    /// レイヤ テーブル：列挙するとレイヤのオブジェクト ID を返す
    /// </summary>
    public class LayerTable : DBObject, IEnumerable
    {
        internal readonly List<LayerTableRecord> Records = new List<LayerTableRecord>();

        internal LayerTableRecord Find(string name) => Records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerator GetEnumerator() => Records.Where(r => !r.IsErased).Select(r => r.ObjectId).GetEnumerator();
    }

    /// <summary>
    /// ブロック(空間)：列挙すると図形のオブジェクト ID を返す
    /// </summary>
    public class BlockTableRecord : DBObject, IEnumerable
    {
        /// <summary>
        /// This lists every non-erased entity of the database, whichever block it belongs to;
        /// AutoCAD enumerates only the entities owned by that block table record.
        /// </summary>
        public IEnumerator GetEnumerator() => Db.Entities.Where(e => !e.IsErased).Select(e => e.ObjectId).GetEnumerator();
    }

    /// <summary>
    /// レイヤ
    /// </summary>
    public class LayerTableRecord : DBObject
    {
        private bool bIsLocked;

        public string Name { get; internal set; }

        /// <summary>
        /// ロックされているか(ロックされたレイヤ上の図形は書き込めない)
        /// </summary>
        public bool IsLocked
        {
            get => bIsLocked;
            set
            {
                bool bOld = bIsLocked;
                // Setting IsLocked needs no open-for-write here, unlike AutoCAD, which throws
                // eNotOpenForWrite on a layer record opened for read.
                bIsLocked = value;
                Db?.Undoable(() => bIsLocked = bOld);
            }
        }
    }
}
