// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): object ids, handles, id collections and id maps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        public override bool Equals(object o) => o is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        internal static long Parse(string hex) => long.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
    }

    /// Refers to one object of one in-memory database by its handle.
    public struct ObjectId : IComparable<ObjectId>
    {
        internal readonly Database db;
        internal readonly long handle;
        internal ObjectId(Database db, long handle) { this.db = db; this.handle = handle; }

        public static ObjectId Null => default(ObjectId);
        public bool IsNull => db == null;
        public Database Database => db;
        public Handle Handle => new Handle(handle);
        internal DBObject Object => db?.Lookup(handle);
        public bool IsValid => Object != null;
        public bool IsErased => Object?.IsErased ?? false;
        public bool IsEffectivelyErased { get { var o = Object; return o != null && (o.IsErased || (!o.OwnerId.IsNull && o.OwnerId != this && o.OwnerId.IsEffectivelyErased)); } }
        public bool IsResident => Object != null;
        public bool IsWellBehaved => Object != null;
        public RXClass ObjectClass => Object == null ? null : RXClass.GetClass(Object.GetType());

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false, false);
        /// <summary>
        /// forceOpenOnLockedLayer is ignored in this stub; in AutoCAD, opening an entity on a
        /// locked layer for write fails unless it is true.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (db == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var t = db.TransactionManager.TopTransaction;
            // With no top transaction this stub opens the object directly, whereas AutoCAD's
            // GetObject throws eNoActiveTransactions.
            return t != null ? t.GetObject(this, mode, openErased) : db.TransactionManager.Open(this, mode, openErased, null);
        }

        public static bool operator ==(ObjectId a, ObjectId b) => a.db == b.db && a.handle == b.handle;
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object o) => o is ObjectId id && id == this;
        public override int GetHashCode() => handle.GetHashCode();
        public int CompareTo(ObjectId other) => handle.CompareTo(other.handle);
        public override string ToString() => "(" + handle + ")";
    }

    public class ObjectIdCollection : DisposableWrapper, IList<ObjectId>, IList
    {
        readonly List<ObjectId> items = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { items.AddRange(ids); }
        public ObjectId this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Count;
        public int Add(ObjectId id) { items.Add(id); return items.Count - 1; }
        public bool Contains(ObjectId id) => items.Contains(id);
        public int IndexOf(ObjectId id) => items.IndexOf(id);
        public void Insert(int index, ObjectId id) => items.Insert(index, id);
        public void Remove(ObjectId id) => items.Remove(id);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public void Clear() => items.Clear();
        public void CopyTo(ObjectId[] array, int index) => items.CopyTo(array, index);
        public IEnumerator<ObjectId> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        void ICollection<ObjectId>.Add(ObjectId id) => items.Add(id);
        bool ICollection<ObjectId>.Remove(ObjectId id) => items.Remove(id);
        bool ICollection<ObjectId>.IsReadOnly => false;
        object IList.this[int i] { get => items[i]; set => items[i] = (ObjectId)value; }
        int IList.Add(object o) => Add((ObjectId)o);
        bool IList.Contains(object o) => o is ObjectId id && Contains(id);
        int IList.IndexOf(object o) => o is ObjectId id ? IndexOf(id) : -1;
        void IList.Insert(int i, object o) => Insert(i, (ObjectId)o);
        void IList.Remove(object o) { if (o is ObjectId id) Remove(id); }
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        void ICollection.CopyTo(Array a, int i) => ((ICollection)items).CopyTo(a, i);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => items;
    }

    public struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned) { Key = key; Value = value; IsCloned = isCloned; }
        public ObjectId Key { get; }
        public ObjectId Value { get; }
        internal bool IsCloned { get; }
    }

    /// Source id to clone id map of one deep-clone or wblock-clone operation.
    public class IdMapping : DisposableWrapper, IEnumerable<IdPair>
    {
        internal readonly Dictionary<ObjectId, IdPair> pairs = new Dictionary<ObjectId, IdPair>();
        public IdPair this[ObjectId key] => pairs[key];
        public bool Contains(ObjectId key) => pairs.ContainsKey(key);
        public void Add(IdPair pair) => pairs[pair.Key] = pair;
        public IEnumerator<IdPair> GetEnumerator() => pairs.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
