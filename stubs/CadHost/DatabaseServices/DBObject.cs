// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): the base drawing object with xdata, extension dictionary, erase and clone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Drawable : RXObject
    {
        public virtual ObjectId Id => ObjectId.Null;
    }

    public abstract class DBObject : Drawable
    {
        internal Database database;
        internal long handle;
        internal ObjectId ownerId;
        internal bool erased;
        internal ObjectId extensionDictionary;
        internal List<KeyValuePair<string, TypedValue[]>> xdata = new List<KeyValuePair<string, TypedValue[]>>();
        internal OpenMode openMode = OpenMode.ForWrite;

        public ObjectId ObjectId => database == null ? ObjectId.Null : new ObjectId(database, handle);
        public override ObjectId Id => ObjectId;
        public Handle Handle => new Handle(handle);
        public Database Database => database;
        public ObjectId OwnerId { get => ownerId; set => ownerId = value; }
        public bool IsErased => erased;
        /// <summary>
        /// IsUndoing is fixed at false in this stub, whereas in AutoCAD it reports true while an
        /// undo operation is changing the object.
        /// </summary>
        public bool IsUndoing => false;
        public bool IsWriteEnabled => openMode == OpenMode.ForWrite;
        public ObjectId ExtensionDictionary => extensionDictionary;

        public void UpgradeOpen() { database?.TransactionManager.Snapshot(this); openMode = OpenMode.ForWrite; }
        public void DowngradeOpen() => openMode = OpenMode.ForRead;

        public void CreateExtensionDictionary()
        {
            if (!extensionDictionary.IsNull || database == null) return;
            var d = new DBDictionary();
            database.AddObject(d, ObjectId);
            extensionDictionary = d.ObjectId;
        }

        /// All xdata: for each registered application its name (1001) followed by its values.
        public ResultBuffer XData
        {
            get
            {
                if (xdata.Count == 0) return null;
                var rb = new ResultBuffer();
                foreach (var kv in xdata) { rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, kv.Key)); foreach (var v in kv.Value) rb.Add(v); }
                return rb;
            }
            set
            {
                if (value == null) return;
                string app = null; var vals = new List<TypedValue>();
                void flush()
                {
                    if (app == null) return;
                    if (database != null && !database.HasRegApp(app)) throw new Runtime.Exception(ErrorStatus.RegappIdNotFound, "eRegappIdNotFound");
                    var i = xdata.FindIndex(kv => string.Equals(kv.Key, app, StringComparison.OrdinalIgnoreCase));
                    if (i >= 0) xdata.RemoveAt(i);
                    if (vals.Count > 0) xdata.Add(new KeyValuePair<string, TypedValue[]>(app, vals.ToArray()));
                }
                foreach (TypedValue tv in value)
                {
                    if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName) { flush(); app = tv.Value as string; vals = new List<TypedValue>(); }
                    else if (app != null) vals.Add(tv);
                }
                flush();
            }
        }

        public ResultBuffer GetXDataForApplication(string appName)
        {
            var kv = xdata.FirstOrDefault(x => string.Equals(x.Key, appName, StringComparison.OrdinalIgnoreCase));
            if (kv.Key == null) return null;
            var rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, kv.Key));
            foreach (var v in kv.Value) rb.Add(v);
            return rb;
        }

        internal bool HasXDataFor(string appName) => xdata.Any(x => string.Equals(x.Key, appName, StringComparison.OrdinalIgnoreCase));

        public void Erase() => Erase(true);
        /// <summary>
        /// This stub never checks openMode before erasing, whereas AutoCAD throws eNotOpenForWrite
        /// when the object is not open for write.
        /// </summary>
        public void Erase(bool erasing)
        {
            var o = Overrule.Find<ObjectOverrule>(this, null);
            if (o != null) o.Erase(this, erasing); else EraseCore(erasing);
        }

        /// A copy outside any database.
        public override object Clone()
        {
            var c = CloneState();
            c.database = null; c.handle = 0; c.ownerId = ObjectId.Null; c.extensionDictionary = ObjectId.Null;
            return c;
        }

        internal virtual void EraseCore(bool erasing)
        {
            if (erased == erasing) return;
            database?.TransactionManager.Snapshot(this);
            erased = erasing;
            if (erasing && !extensionDictionary.IsNull) extensionDictionary.Object?.EraseCore(true);
            database?.OnErased(this, erasing);
        }

        internal DBObject DeepCloneCore(DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            var clone = CloneState();
            clone.database = null; clone.handle = 0; clone.erased = false; clone.extensionDictionary = ObjectId.Null; clone.openMode = OpenMode.ForWrite;
            var db = ownerObject?.database ?? database;
            if (ownerObject is BlockTableRecord btr && clone is Entity e) btr.AppendEntity(e);
            else db.AddObject(clone, ownerObject?.ObjectId ?? ownerId);
            idMap?.Add(new IdPair(ObjectId, clone.ObjectId, true));
            if (extensionDictionary.Object is DBObject ext) clone.extensionDictionary = ext.DeepCloneCore(clone, idMap, false).ObjectId;
            foreach (var sub in OwnedIds().ToList()) sub.Object?.DeepCloneCore(clone, idMap, false);
            return clone;
        }

        /// Called once the object has been given a handle in a database.
        internal virtual void Added() { }

        /// Ids of the objects this one owns (cloned with it).
        internal virtual IEnumerable<ObjectId> OwnedIds() => Enumerable.Empty<ObjectId>();

        /// After a clone: ids that point at cloned objects are pointed at the clones; ids of another database at the same-named record here, else null.
        internal void TranslateIds(IdMapping map)
        {
            ObjectId tr(ObjectId id)
            {
                if (id.IsNull || id.db == database) return map.Contains(id) ? map[id].Value : id;
                if (map.Contains(id)) return map[id].Value;
                if (id.Object is SymbolTableRecord r && r.OwnerId.Object is SymbolTable t)
                    foreach (var o in database.Objects) if (o is SymbolTable tt && tt.GetType() == t.GetType()) return tt.GetId(r.Name);
                return ObjectId.Null;
            }
            for (var t = GetType(); t != typeof(Drawable); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(this);
                    if (v is ObjectId id) f.SetValue(this, tr(id));
                    else if (v is List<ObjectId> l) for (int i = 0; i < l.Count; i++) l[i] = tr(l[i]);
                    else if (v is List<KeyValuePair<string, ObjectId>> d) for (int i = 0; i < d.Count; i++) d[i] = new KeyValuePair<string, ObjectId>(d[i].Key, tr(d[i].Value));
                }
        }

        /// A copy of this object's state: fields by value, collections copied one level deep.
        internal DBObject CloneState()
        {
            var c = (DBObject)MemberwiseClone();
            CopyFields(c, c);
            return c;
        }

        internal static void CopyFields(DBObject from, DBObject to)
        {
            for (var t = from.GetType(); t != typeof(Drawable); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    var v = f.GetValue(from);
                    if (v is Array a) v = a.Clone();
                    else if (v != null && v.GetType().IsGenericType && v is System.Collections.ICollection && !(v is DisposableWrapper)) v = Activator.CreateInstance(v.GetType(), v);
                    f.SetValue(to, v);
                }
        }

        internal virtual void SaveTo(XElement e)
        {
            if (!ownerId.IsNull) e.SetAttributeValue("Owner", ownerId.Handle.ToString());
            if (!extensionDictionary.IsNull) e.SetAttributeValue("ExtensionDictionary", extensionDictionary.Handle.ToString());
            if (xdata.Count > 0) e.Add(CadHost.DrawingReader.SaveValues("XData", XData));
        }

        internal virtual void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            ownerId = r.Id((string)e.Attribute("Owner"));
            extensionDictionary = r.Id((string)e.Attribute("ExtensionDictionary"));
            var x = e.Element("XData");
            if (x != null) { xdata.Clear(); XData = r.LoadValues(x); }
        }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public class ObjectEventArgs : EventArgs
    {
        internal ObjectEventArgs(DBObject o) { DBObject = o; }
        public DBObject DBObject { get; }
    }

    public class ObjectErasedEventArgs : EventArgs
    {
        internal ObjectErasedEventArgs(DBObject o, bool erased) { DBObject = o; Erased = erased; }
        public DBObject DBObject { get; }
        public bool Erased { get; }
    }
}
