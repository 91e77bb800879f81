// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): typed values, result buffers, xrecords and dictionaries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        /// <summary>
        /// Only a handful of AutoCAD's DxfCode members exist here, and the numbers given match its
        /// group codes.
        /// </summary>
        Operator = -4, Start = 0, Text = 1, BlockName = 2, LayerName = 8, Real = 40, BinaryChunk = 310, SoftPointerId = 330,
        ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataXCoordinate = 1010,
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public class ResultBuffer : DisposableWrapper, IEnumerable
    {
        internal readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values.ToArray());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ResultBufferEnumerator : IEnumerator
    {
        readonly TypedValue[] values;
        int i = -1;
        internal ResultBufferEnumerator(TypedValue[] values) { this.values = values; }
        public TypedValue Current => values[i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++i < values.Length;
        public void Reset() => i = -1;
    }

    public class Xrecord : DBObject
    {
        TypedValue[] data = new TypedValue[0];
        public ResultBuffer Data { get => new ResultBuffer(data); set => data = value?.AsArray() ?? new TypedValue[0]; }
        /// <summary>
        /// Nothing in this stub reads this value, which is only stored. In AutoCAD it decides
        /// whether object ids held in the data are translated when the xrecord is deep-cloned.
        /// </summary>
        public bool XlateReferences { get; set; }
        public void Append(ResultBuffer values) { database?.TransactionManager.Snapshot(this); data = data.Concat(values.AsArray()).ToArray(); }
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(data);
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.Add(CadHost.DrawingReader.SaveValues("Data", Data)); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            var d = e.Element("Data");
            Data = d == null ? null : r.LoadValues(d);
        }
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    /// Keyed (case-insensitive) collection of owned objects; erased entries are not seen.
    public class DBDictionary : DBObject, IEnumerable
    {
        internal List<KeyValuePair<string, ObjectId>> entries = new List<KeyValuePair<string, ObjectId>>();
        IEnumerable<KeyValuePair<string, ObjectId>> Live => entries.Where(kv => !kv.Value.IsErased);
        int IndexOf(string key) => entries.FindIndex(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase) && !kv.Value.IsErased);

        public int Count => Live.Count();
        public bool Contains(string key) => IndexOf(key) >= 0;

        public ObjectId GetAt(string key)
        {
            var i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound");
            return entries[i].Value;
        }

        public ObjectId SetAt(string key, DBObject value)
        {
            if (database == null) throw new Runtime.Exception(ErrorStatus.NoDatabase, "eNoDatabase");
            database.TransactionManager.Snapshot(this);
            if (value.database == null) database.AddObject(value, ObjectId); else value.ownerId = ObjectId;
            var i = IndexOf(key);
            if (i >= 0)
            {
                var old = entries[i].Value;
                entries[i] = new KeyValuePair<string, ObjectId>(key, value.ObjectId);
                if (old != value.ObjectId) old.Object?.EraseCore(true);
            }
            else entries.Add(new KeyValuePair<string, ObjectId>(key, value.ObjectId));
            return value.ObjectId;
        }

        public ObjectId Remove(string key)
        {
            var i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound");
            database?.TransactionManager.Snapshot(this);
            var id = entries[i].Value;
            entries.RemoveAt(i);
            return id;
        }

        public void Remove(ObjectId id)
        {
            var i = entries.FindIndex(kv => kv.Value == id);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound");
            database?.TransactionManager.Snapshot(this);
            entries.RemoveAt(i);
        }

        public DbDictionaryEnumerator GetEnumerator() => new DbDictionaryEnumerator(Live.Select(kv => new DBDictionaryEntry(kv.Key, kv.Value)).ToArray());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override IEnumerable<ObjectId> OwnedIds() => Live.Select(kv => kv.Value);

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            foreach (var kv in Live) e.Add(new XElement("Entry", new XAttribute("Key", kv.Key), new XAttribute("Id", kv.Value.Handle.ToString())));
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            entries = e.Elements("Entry").Select(x => new KeyValuePair<string, ObjectId>((string)x.Attribute("Key"), r.Id((string)x.Attribute("Id")))).ToList();
        }
    }

    public class DbDictionaryEnumerator : IDictionaryEnumerator
    {
        readonly DBDictionaryEntry[] items;
        int i = -1;
        internal DbDictionaryEnumerator(DBDictionaryEntry[] items) { this.items = items; }
        public DBDictionaryEntry Current => items[i];
        object IEnumerator.Current => Current;
        public string Key => Current.Key;
        public ObjectId Value => Current.Value;
        object IDictionaryEnumerator.Key => Key;
        object IDictionaryEnumerator.Value => Value;
        DictionaryEntry IDictionaryEnumerator.Entry => new DictionaryEntry(Key, Value);
        public bool MoveNext() => ++i < items.Length;
        public void Reset() => i = -1;
    }
}
