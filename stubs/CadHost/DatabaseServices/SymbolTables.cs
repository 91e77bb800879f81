// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): symbol tables (blocks, layers, linetypes, text styles, registered applications, views).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// A named table; it enumerates the ids of its records that are not erased.
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal List<ObjectId> records = new List<ObjectId>();

        internal ObjectId GetId(string name) =>
            records.FirstOrDefault(id => id.Object is SymbolTableRecord r && !r.erased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Has(string name) => !GetId(name).IsNull;
        public ObjectId this[string name]
        {
            get { var id = GetId(name); if (id.IsNull) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound"); return id; }
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            if (string.IsNullOrEmpty(record.Name)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput");
            if (Has(record.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName");
            return AddRecord(record);
        }

        internal ObjectId AddRecord(SymbolTableRecord record)
        {
            database?.TransactionManager.Snapshot(this);
            var id = database.AddObject(record, ObjectId);
            records.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => records.Where(id => !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Name", Name); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r) { base.LoadFrom(e, r); Name = (string)e.Attribute("Name") ?? ""; }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class ViewTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        internal BlockTableRecord() { }
        public static readonly string ModelSpace = "*Model_Space";
        public static readonly string PaperSpace = "*Paper_Space";
        internal List<long> entities = new List<long>();
        internal ObjectId layoutId;
        internal List<DynamicBlockReferenceProperty> dynProps = new List<DynamicBlockReferenceProperty>();

        public Point3d Origin { get; set; }
        internal string PathName { get; set; } = "";
        public bool IsFromExternalReference => PathName.Length > 0;
        public bool IsLayout => !layoutId.IsNull;
        /// <summary>
        /// The leading asterisk alone decides here, so *Model_Space and *Paper_Space report true.
        /// AutoCAD reads the record's anonymous flag, which those layout blocks don't carry.
        /// </summary>
        public bool IsAnonymous => Name.StartsWith("*");
        public bool IsDynamicBlock => dynProps.Count > 0;
        public bool HasAttributeDefinitions => entities.Any(h => database?.Lookup(h) is AttributeDefinition a && !a.erased);

        public ObjectId AppendEntity(Entity entity)
        {
            if (database == null) throw new Runtime.Exception(ErrorStatus.NoDatabase, "eNoDatabase");
            database.TransactionManager.Snapshot(this);
            if (entity.database != null) throw new Runtime.Exception(ErrorStatus.AlreadyInDb, "eAlreadyInDb");
            database.AddObject(entity, ObjectId);
            entities.Add(entity.handle);
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() =>
            entities.Where(h => database.Lookup(h) is DBObject o && !o.erased).Select(h => new ObjectId(database, h)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            if (!layoutId.IsNull) e.SetAttributeValue("Layout", layoutId.Handle.ToString());
            if (Origin != Point3d.Origin) e.SetAttributeValue("Origin", Origin.ToXml());
            foreach (var p in dynProps) e.Add(p.ToXml());
            if (PathName.Length > 0) e.SetAttributeValue("PathName", PathName);
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            layoutId = r.Id((string)e.Attribute("Layout"));
            Origin = Point3d.FromXml((string)e.Attribute("Origin"));
            dynProps = e.Elements("Property").Select(DynamicBlockReferenceProperty.FromXml).ToList();
            PathName = (string)e.Attribute("PathName") ?? "";
        }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public bool IsLocked { get; set; }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Color", Color.ColorIndex);
            if (IsLocked) e.SetAttributeValue("Locked", true);
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            Color = Color.FromColorIndex(ColorMethod.ByAci, (short)((int?)e.Attribute("Color") ?? 7));
            IsLocked = (bool?)e.Attribute("Locked") ?? false;
        }
    }

    public class LinetypeTableRecord : SymbolTableRecord { internal LinetypeTableRecord() { } }
    public class RegAppTableRecord : SymbolTableRecord { }

    public class TextStyleTableRecord : SymbolTableRecord { internal TextStyleTableRecord() { } }

    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public double Width { get; set; } = 100;
        public double Height { get; set; } = 100;
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public Point3d Target { get; set; }
        public double ViewTwist { get; set; }
        public Point2d CenterPoint { get; set; }
    }

    public class ViewTableRecord : AbstractViewTableRecord { internal ViewTableRecord() { } }
}
