// Stand-in for the CAD host: reads and writes the stand-in's XML drawing file (one element per drawing object).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace CadHost
{
    /// <Drawing FingerprintGuid=".." Clayer="hex" ...> with one child per object: element = class name, Handle (hex), Owner (hex), further attributes per class.
    internal sealed class DrawingReader
    {
        readonly Database db;
        DrawingReader(Database db) { this.db = db; }

        /// The id of the object with this handle (hex); null id for an empty or unknown handle.
        internal ObjectId Id(string hex) => string.IsNullOrEmpty(hex) ? ObjectId.Null : db.GetObjectId(false, new Handle(Handle.Parse(hex)), 0);

        static Dictionary<string, Type> types;
        static Dictionary<string, Type> Types => types ?? (types = typeof(DBObject).Assembly.GetTypes()
            .Where(t => typeof(DBObject).IsAssignableFrom(t) && !t.IsAbstract).GroupBy(t => t.Name).Where(g => g.Count() == 1).ToDictionary(g => g.Key, g => g.First()));

        static Type TypeOf(XElement e)
        {
            var full = (string)e.Attribute("Type");
            var t = full != null ? typeof(DBObject).Assembly.GetType(full) : Types.TryGetValue(e.Name.LocalName, out var x) ? x : null;
            if (t == null) throw new FormatException("unknown drawing object " + (full ?? e.Name.LocalName));
            return t;
        }

        static string NameOf(Type t) => Types.TryGetValue(t.Name, out var x) && x == t ? t.Name : null;

        /// A file with a BlockTable is a whole drawing; otherwise its objects are added to a default drawing (entities to model space, records to their tables).
        internal static void Load(Database db, string path)
        {
            var root = XDocument.Load(path).Root;
            var r = new DrawingReader(db);
            var full = root.Elements("BlockTable").Any();
            if (!full) db.BuildDefaultDrawing();
            var loaded = new List<(XElement e, DBObject o)>();
            foreach (var e in root.Elements())
            {
                var o = (DBObject)Activator.CreateInstance(TypeOf(e), true);
                var h = (string)e.Attribute("Handle");
                db.AddObject(o, ObjectId.Null, h == null ? 0 : Handle.Parse(h));
                loaded.Add((e, o));
            }
            // Symbol table records first, each joining its table at once, so that later objects' xdata finds its registered application.
            foreach (var (e, o) in loaded.OrderBy(x => x.o is SymbolTableRecord ? 0 : 1))
            {
                o.LoadFrom(e, r);
                if (o.OwnerId.IsNull && !full) o.OwnerId = DefaultOwner(db, o);
                if (o.OwnerId.Object is SymbolTable t && o is SymbolTableRecord) t.records.Add(o.ObjectId);
                else if (o.OwnerId.Object is BlockTableRecord b && o is Entity en) b.entities.Add(en.handle);
            }
            if (full) db.LoadHeader(root, r);
        }

        static ObjectId DefaultOwner(Database db, DBObject o)
        {
            switch (o)
            {
                case BlockTableRecord _: return db.BlockTableId;
                case LayerTableRecord _: return db.LayerTableId;
                case LinetypeTableRecord _: return db.LinetypeTableId;
                case TextStyleTableRecord _: return db.TextStyleTableId;
                case RegAppTableRecord _: return db.RegAppTableId;
                case ViewTableRecord _: return db.ViewTableId;
                case Entity _: return db.ModelSpaceId;
            }
            return ObjectId.Null;
        }

        internal static void Save(Database db, string path)
        {
            var root = new XElement("Drawing");
            db.SaveHeader(root);
            foreach (var o in db.Objects.Where(o => !o.erased && !(o is Vertex)).OrderBy(o => o.handle))
            {
                var t = o.GetType();
                var e = new XElement(NameOf(t) ?? "Object");
                if (NameOf(t) == null) e.SetAttributeValue("Type", t.FullName);
                e.SetAttributeValue("Handle", o.Handle.ToString());
                o.SaveTo(e);
                root.Add(e);
            }
            new XDocument(root).Save(path);
        }

        /// Typed values as <V Code="1000" T="S|D|I|L|H|P|B">value</V>.
        internal static XElement SaveValues(string name, ResultBuffer rb)
        {
            var x = new XElement(name);
            if (rb != null)
                foreach (TypedValue tv in rb)
                {
                    string t, v;
                    switch (tv.Value)
                    {
                        case double d: t = "D"; v = d.ToString("R", CultureInfo.InvariantCulture); break;
                        case short s: t = "I"; v = s.ToString(CultureInfo.InvariantCulture); break;
                        case int i: t = "L"; v = i.ToString(CultureInfo.InvariantCulture); break;
                        case long l: t = "G"; v = l.ToString(CultureInfo.InvariantCulture); break;
                        case ObjectId id: t = "H"; v = id.IsNull ? "" : id.Handle.ToString(); break;
                        case Point3d p: t = "P"; v = p.ToXml(); break;
                        case byte[] b: t = "B"; v = Convert.ToBase64String(b); break;
                        default: t = "S"; v = tv.Value?.ToString() ?? ""; break;
                    }
                    x.Add(new XElement("V", new XAttribute("Code", tv.TypeCode), new XAttribute("T", t), v));
                }
            return x;
        }

        internal ResultBuffer LoadValues(XElement x)
        {
            var rb = new ResultBuffer();
            foreach (var v in x.Elements("V"))
            {
                var s = v.Value; object val;
                switch ((string)v.Attribute("T") ?? "S")
                {
                    case "D": val = double.Parse(s, CultureInfo.InvariantCulture); break;
                    case "I": val = short.Parse(s, CultureInfo.InvariantCulture); break;
                    case "L": val = int.Parse(s, CultureInfo.InvariantCulture); break;
                    case "G": val = long.Parse(s, CultureInfo.InvariantCulture); break;
                    case "H": val = Id(s); break;
                    case "P": val = Point3d.FromXml(s); break;
                    case "B": val = Convert.FromBase64String(s); break;
                    default: val = s; break;
                }
                rb.Add(new TypedValue((int)v.Attribute("Code"), val));
            }
            return rb;
        }
    }
}
