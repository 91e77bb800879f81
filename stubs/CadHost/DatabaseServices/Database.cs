// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): the in-memory drawing database, its tables, events and cloning.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion { Newest = 1 }
    public enum FileOpenMode { OpenForReadAndAllShare = 3 }
    public enum DuplicateRecordCloning { Ignore = 1, Replace = 2 }

    public class Database : RXObject
    {
        readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        long nextHandle = 1;

        /// <summary>
        /// The noDocument argument is ignored in this stub.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        public TransactionManager TransactionManager { get; }
        internal string Filename { get; set; } = "";
        public string FingerprintGuid { get; set; } = Guid.NewGuid().ToString("B").ToUpperInvariant();
        public ObjectId BlockTableId { get; internal set; }
        public ObjectId LayerTableId { get; internal set; }
        public ObjectId LinetypeTableId { get; internal set; }
        public ObjectId TextStyleTableId { get; internal set; }
        public ObjectId RegAppTableId { get; internal set; }
        internal ObjectId ViewTableId { get; set; }
        public ObjectId NamedObjectsDictionaryId { get; internal set; }
        public ObjectId LayoutDictionaryId => DictEntry("ACAD_LAYOUT");
        public ObjectId MLeaderStyleDictionaryId => DictEntry("ACAD_MLEADERSTYLE");
        public ObjectId TableStyleDictionaryId => DictEntry("ACAD_TABLESTYLE");
        public ObjectId MaterialDictionaryId => DictEntry("ACAD_MATERIAL");
        public ObjectId Clayer { get; set; }
        internal ObjectId Textstyle { get; set; }
        public ObjectId MLeaderstyle { get; set; }
        public AnnotationScale Cannoscale { get; set; } = new AnnotationScale { Name = "1:1", PaperUnits = 1, DrawingUnits = 1 };
        public bool TileMode { get; set; } = true;
        public object SecurityParameters => null;

        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;

        /// <summary>
        /// These extents are computed from the non-erased entities of the space on every read.
        /// AutoCAD instead returns the stored EXTMIN/EXTMAX header values, which change only when
        /// the extents are updated.
        /// </summary>
        public Point3d Extmin => Extents(ModelSpaceId).MinPoint;
        public Point3d Extmax => Extents(ModelSpaceId).MaxPoint;
        public Point3d Pextmin => Extents(PaperSpaceId).MinPoint;
        public Point3d Pextmax => Extents(PaperSpaceId).MaxPoint;

        internal ObjectId ModelSpaceId => Table<BlockTable>(BlockTableId)?.GetId(BlockTableRecord.ModelSpace) ?? ObjectId.Null;
        internal ObjectId PaperSpaceId => Table<BlockTable>(BlockTableId)?.GetId(BlockTableRecord.PaperSpace) ?? ObjectId.Null;

        Extents3d Extents(ObjectId spaceId)
        {
            var ext = new Extents3d();
            bool any = false;
            if (spaceId.Object is BlockTableRecord btr)
                foreach (var e in btr.entities.Select(h => Lookup(h)).OfType<Entity>().Where(e => !e.erased))
                {
                    try { var x = e.GeometricExtents; ext.AddExtents(x); any = true; } catch (Runtime.Exception) { }
                }
            return any ? ext : new Extents3d(new Point3d(1e20, 1e20, 1e20), new Point3d(-1e20, -1e20, -1e20));
        }

        static T Table<T>(ObjectId id) where T : DBObject => id.Object as T;
        ObjectId DictEntry(string key) => NamedObjectsDictionaryId.Object is DBDictionary d && d.Contains(key) ? d.GetAt(key) : ObjectId.Null;

        internal DBObject Lookup(long h) => objects.TryGetValue(h, out var o) ? o : null;
        internal IEnumerable<DBObject> Objects => objects.Values;

        /// Gives the object a handle in this database and records its owner.
        internal ObjectId AddObject(DBObject o, ObjectId owner) => AddObject(o, owner, 0);
        internal ObjectId AddObject(DBObject o, ObjectId owner, long handle)
        {
            if (o.database != null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "object is already in a database");
            if (handle == 0) handle = nextHandle;
            else if (objects.ContainsKey(handle)) throw new Runtime.Exception(ErrorStatus.DuplicateKey, "handle " + handle.ToString("X") + " is already in use");
            nextHandle = Math.Max(nextHandle, handle + 1);
            o.database = this; o.handle = handle; o.ownerId = owner;
            objects[handle] = o;
            TransactionManager.Created(o);
            o.Added();
            ObjectAppended?.Invoke(this, new ObjectEventArgs(o));
            return o.ObjectId;
        }

        internal void RemoveObject(DBObject o)
        {
            if (o.database != this) return;
            objects.Remove(o.handle);
            o.database = null;
            o.erased = true;
        }

        internal void OnErased(DBObject o, bool erased) => ObjectErased?.Invoke(this, new ObjectErasedEventArgs(o, erased));
        internal void OnModified(DBObject o) => ObjectModified?.Invoke(this, new ObjectEventArgs(o));
        internal bool HasRegApp(string name) => Table<RegAppTable>(RegAppTableId)?.Has(name) ?? true;

        /// <summary>
        /// The createIfNotFound and identifier arguments are ignored in this stub. An unknown
        /// handle always gives ObjectId.Null, whereas AutoCAD can create an id when
        /// createIfNotFound is true.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle handle, int identifier) =>
            objects.ContainsKey(handle.Value) ? new ObjectId(this, handle.Value) : ObjectId.Null;

        /// <summary>
        /// Empty body: unlike AutoCAD, this stub records no undo, so there is nothing to turn on or
        /// off.
        /// </summary>
        public void DisableUndoRecording(bool disable) { }

        internal void SaveHeader(XElement root)
        {
            root.SetAttributeValue("FingerprintGuid", FingerprintGuid);
            foreach (var (n, id) in new[] { ("NamedObjects", NamedObjectsDictionaryId), ("Clayer", Clayer), ("Textstyle", Textstyle), ("MLeaderstyle", MLeaderstyle) })
                if (!id.IsNull) root.SetAttributeValue(n, id.Handle.ToString());
            if (!TileMode) root.SetAttributeValue("TileMode", false);
        }

        internal void LoadHeader(XElement root, CadHost.DrawingReader r)
        {
            FingerprintGuid = (string)root.Attribute("FingerprintGuid") ?? FingerprintGuid;
            NamedObjectsDictionaryId = r.Id((string)root.Attribute("NamedObjects"));
            Clayer = r.Id((string)root.Attribute("Clayer")); Textstyle = r.Id((string)root.Attribute("Textstyle")); MLeaderstyle = r.Id((string)root.Attribute("MLeaderstyle"));
            TileMode = (bool?)root.Attribute("TileMode") ?? true;
            ObjectId first<T>() => objects.Values.OfType<T>().Cast<DBObject>().Select(o => o.ObjectId).FirstOrDefault();
            BlockTableId = first<BlockTable>(); LayerTableId = first<LayerTable>(); LinetypeTableId = first<LinetypeTable>();
            TextStyleTableId = first<TextStyleTable>(); RegAppTableId = first<RegAppTable>(); ViewTableId = first<ViewTable>();
        }

        internal void BuildDefaultDrawing()
        {
            var nod = new DBDictionary(); NamedObjectsDictionaryId = AddObject(nod, ObjectId.Null);
            BlockTableId = AddObject(new BlockTable(), ObjectId.Null);
            LayerTableId = AddObject(new LayerTable(), ObjectId.Null);
            LinetypeTableId = AddObject(new LinetypeTable(), ObjectId.Null);
            TextStyleTableId = AddObject(new TextStyleTable(), ObjectId.Null);
            RegAppTableId = AddObject(new RegAppTable(), ObjectId.Null);
            ViewTableId = AddObject(new ViewTable(), ObjectId.Null);
            var bt = (BlockTable)BlockTableId.Object;
            var ms = bt.AddRecord(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            var ps = bt.AddRecord(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            Clayer = ((LayerTable)LayerTableId.Object).AddRecord(new LayerTableRecord { Name = "0" });
            var lt = (LinetypeTable)LinetypeTableId.Object;
            foreach (var n in new[] { "ByBlock", "ByLayer", "Continuous" }) lt.AddRecord(new LinetypeTableRecord { Name = n });
            Textstyle = ((TextStyleTable)TextStyleTableId.Object).AddRecord(new TextStyleTableRecord { Name = "Standard" });
            ((RegAppTable)RegAppTableId.Object).AddRecord(new RegAppTableRecord { Name = "ACAD" });
            var layouts = new DBDictionary(); nod.SetAt("ACAD_LAYOUT", layouts);
            layouts.SetAt("Model", new Layout { LayoutName = "Model", TabOrder = 0, BlockTableRecordId = ms });
            layouts.SetAt("Layout1", new Layout { LayoutName = "Layout1", TabOrder = 1, BlockTableRecordId = ps });
            ((BlockTableRecord)ms.Object).layoutId = layouts.GetAt("Model");
            ((BlockTableRecord)ps.Object).layoutId = layouts.GetAt("Layout1");
            var mls = new DBDictionary(); nod.SetAt("ACAD_MLEADERSTYLE", mls);
            mls.SetAt("Standard", new MLeaderStyle { Name = "Standard" }); MLeaderstyle = mls.GetAt("Standard");
            var tss = new DBDictionary(); nod.SetAt("ACAD_TABLESTYLE", tss); tss.SetAt("Standard", new TableStyle { Name = "Standard" });
            var mats = new DBDictionary(); nod.SetAt("ACAD_MATERIAL", mats);
            foreach (var n in new[] { "ByBlock", "ByLayer", "Global" }) mats.SetAt(n, new Material { Name = n });
        }

        /// The paper-space viewports of every layout.
        public ObjectIdCollection GetViewports(bool paperspaceVports) =>
            new ObjectIdCollection(objects.Values.OfType<Viewport>().Where(v => !v.erased && v.ownerId != ModelSpaceId).Select(v => v.ObjectId).ToArray());

        /// <summary>
        /// The includeGhosts argument is ignored. The graph holds only the host node and this
        /// database's xref block records, without the xref databases AutoCAD resolves.
        /// </summary>
        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts) => new XrefGraph(this);

        /// <summary>
        /// The fileSharing argument is ignored and the call goes on to the FileOpenMode overload.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password) => ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, allowCPConversion, password);
        /// <summary>
        /// The mode, allowCPConversion and password arguments are ignored in this stub.
        /// </summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound");
            objects.Clear(); nextHandle = 1;
            CadHost.DrawingReader.Load(this, fileName);
            Filename = fileName;
        }
        /// <summary>
        /// Empty body in this stub, whereas AutoCAD loads any objects still unread and releases the
        /// input file.
        /// </summary>
        public void CloseInput(bool closeFile) { }

        /// <summary>
        /// The version argument is ignored, and so are bBakAndRename and security in the next
        /// overload.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version) => Save(fileName);
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security) => Save(fileName);

        internal static Database Open(string path)
        {
            var db = new Database(false, false);
            db.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, true, null);
            return db;
        }
        internal void Save(string path) { CadHost.DrawingReader.Save(this, path); Filename = path; }

        /// Copies objects of this database into another one; symbol table records go into the matching table of the target.
        public void WblockCloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            foreach (ObjectId id in ids)
            {
                var src = id.Object;
                var owner = ownerId.Object;
                if (src is SymbolTableRecord rec && owner is SymbolTable table)
                {
                    var existing = table.GetId(rec.Name);
                    if (!existing.IsNull)
                    {
                        if (cloning != DuplicateRecordCloning.Replace) { mapping.Add(new IdPair(id, existing, false)); continue; }
                        table.records.Remove(existing);
                        existing.Object.EraseCore(true);
                    }
                    var clone = (SymbolTableRecord)src.DeepCloneCore(owner, mapping, true);
                    table.records.Add(clone.ObjectId);
                    if (src is BlockTableRecord sb)
                    {
                        var cb = (BlockTableRecord)clone; cb.entities.Clear();
                        foreach (var h in sb.entities) if (Lookup(h) is Entity e && !e.erased) e.DeepCloneCore(cb, mapping, true);
                    }
                }
                else src.DeepCloneCore(owner, mapping, true);
            }
            Translate(mapping);
        }

        static void Translate(IdMapping mapping)
        {
            foreach (var p in mapping.pairs.Values.ToList()) if (p.IsCloned && p.Value.Object is DBObject c) c.TranslateIds(mapping);
        }
    }

    public class DatabaseIOEventArgs : EventArgs { }

    public class AnnotationScale
    {
        internal string Name { get; set; }
        internal double PaperUnits { get; set; }
        internal double DrawingUnits { get; set; }
        public double Scale => PaperUnits / DrawingUnits;
    }

    public class XrefGraph : DisposableWrapper
    {
        readonly List<XrefGraphNode> nodes = new List<XrefGraphNode>();
        internal XrefGraph(Database host)
        {
            nodes.Add(new XrefGraphNode(host, ObjectId.Null));
            if (host.BlockTableId.Object is BlockTable bt)
                foreach (var id in bt.records) if (id.Object is BlockTableRecord b && b.IsFromExternalReference && !b.erased) nodes.Add(new XrefGraphNode(host, id));
        }
        public int NumNodes => nodes.Count;
        public XrefGraphNode GetXrefNode(int index) => nodes[index];
    }

    public class XrefGraphNode : DisposableWrapper
    {
        internal XrefGraphNode(Database db, ObjectId btr) { Database = db; BlockTableRecordId = btr; }
        public Database Database { get; }
        public ObjectId BlockTableRecordId { get; }
    }

    public class HostApplicationServices : RXObject
    {
        public static Database WorkingDatabase { get; set; }
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// Looks for the file as given, in the working folder and beside the host program.
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            // The database and hint arguments are ignored. Only these three folders are searched,
            // not AutoCAD's support paths.
            foreach (var dir in new[] { "", Environment.CurrentDirectory, AppDomain.CurrentDomain.BaseDirectory })
            {
                var p = Path.Combine(dir, fileName);
                if (File.Exists(p)) return Path.GetFullPath(p);
            }
            throw new Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound");
        }
    }

    public enum FindFileHint { Default = 0 }
}
