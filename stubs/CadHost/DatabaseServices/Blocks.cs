// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): texts, attributes, block references with dynamic properties, tables and leaders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Only BaseLeft is defined here, whereas AutoCAD's AttachmentPoint also lists the other
    /// justifications; AdjustAlignment and LoadFrom handle those only through their numeric values.
    /// </summary>
    public enum AttachmentPoint { BaseLeft = 10 }

    /// Single-line text; its box is Height tall and about 0.8 Height per character wide.
    public class DBText : Entity
    {
        /// <summary>
        /// Internal here, so code outside this assembly cannot write new DBText() as it can with
        /// AutoCAD's public constructor.
        /// </summary>
        internal DBText() { }
        public string TextString { get; set; } = "";
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }
        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;

        double Width => 0.8 * Height * (TextString?.Length ?? 0);

        /// Places Position from AlignmentPoint for a justified text.
        public void AdjustAlignment(Database alignmentDb)
        {
            // The database argument is never read, and the width is estimated at 0.8 × Height per
            // character, where AutoCAD measures the text with its style. For example, a
            // 5-character text of Height 2.5 counts as 10 wide, so a Justify value of 11 (col 1)
            // puts Position 5 units back along the text direction from AlignmentPoint.
            if (Justify == AttachmentPoint.BaseLeft) return;
            int j = (int)Justify; int col = j >= 10 ? (j == 11 || j == 15 ? 1 : j == 12 ? 2 : 0) : (j - 1) % 3;
            double dy = j >= 10 ? 0 : j <= 3 ? -Height : j <= 6 ? -Height / 2 : 0;
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0); var up = new Vector3d(-dir.Y, dir.X, 0);
            Position = AlignmentPoint - dir * (Width * col / 2) + up * dy;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0); var up = new Vector3d(-dir.Y, dir.X, 0);
            yield return Position; yield return Position + dir * Width; yield return Position + up * Height; yield return Position + dir * Width + up * Height;
        }

        public override void TransformBy(Matrix3d m)
        {
            base.TransformBy(m);
            var x = m.Apply(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0));
            Position = Position.TransformBy(m); AlignmentPoint = AlignmentPoint.TransformBy(m);
            Height *= m.Scale; Rotation = Math.Atan2(x.Y, x.X);
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Text", TextString); e.SetAttributeValue("Position", Position.ToXml()); e.SetAttributeValue("Height", D(Height));
            if (Rotation != 0) e.SetAttributeValue("Rotation", D(Rotation));
            if (Justify != AttachmentPoint.BaseLeft) { e.SetAttributeValue("Justify", Justify); e.SetAttributeValue("AlignmentPoint", AlignmentPoint.ToXml()); }
            if (!TextStyleId.IsNull) e.SetAttributeValue("Style", TextStyleId.Handle.ToString());
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            TextString = (string)e.Attribute("Text") ?? ""; Position = Point3d.FromXml((string)e.Attribute("Position"));
            Height = (double?)e.Attribute("Height") ?? 2.5; Rotation = (double?)e.Attribute("Rotation") ?? 0;
            var j = (string)e.Attribute("Justify"); if (j != null) Justify = (AttachmentPoint)Enum.Parse(typeof(AttachmentPoint), j);
            AlignmentPoint = Point3d.FromXml((string)e.Attribute("AlignmentPoint")); TextStyleId = r.Id((string)e.Attribute("Style"));
        }
    }

    public class AttributeDefinition : DBText
    {
        /// <summary>
        /// Internal, unlike AutoCAD's public AttributeDefinition constructor.
        /// </summary>
        internal AttributeDefinition() { }
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Tag", Tag); e.SetAttributeValue("Prompt", Prompt); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r) { base.LoadFrom(e, r); Tag = (string)e.Attribute("Tag") ?? ""; Prompt = (string)e.Attribute("Prompt") ?? ""; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";

        /// Takes tag, text and style from the definition, placed by the block transform.
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform)
        {
            Tag = attDef.Tag; TextString = attDef.TextString; Height = attDef.Height; Rotation = attDef.Rotation; Justify = attDef.Justify;
            Position = attDef.Position; AlignmentPoint = attDef.AlignmentPoint; TextStyleId = attDef.TextStyleId; Layer = attDef.Layer;
            TransformBy(blockTransform);
        }
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Tag", Tag); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r) { base.LoadFrom(e, r); Tag = (string)e.Attribute("Tag") ?? ""; }
    }

    public enum DynamicBlockReferencePropertyUnitsType { NoUnits = 0, Angular = 1, Distance = 2, Area = 3 }

    public class DynamicBlockReferenceProperty
    {
        internal DynamicBlockReferenceProperty(string name, object value, DynamicBlockReferencePropertyUnitsType units) { PropertyName = name; Value = value; UnitsType = units; }
        public string PropertyName { get; }
        public object Value { get; set; }
        public DynamicBlockReferencePropertyUnitsType UnitsType { get; }
        internal DynamicBlockReferenceProperty Copy() => new DynamicBlockReferenceProperty(PropertyName, Value, UnitsType);

        internal XElement ToXml() => new XElement("Property", new XAttribute("Name", PropertyName), new XAttribute("Units", UnitsType),
            new XAttribute("Type", Value is double ? "D" : Value is short ? "I" : Value is int ? "L" : "S"), Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture));
        internal static DynamicBlockReferenceProperty FromXml(XElement x)
        {
            object v = x.Value; var c = System.Globalization.CultureInfo.InvariantCulture;
            switch ((string)x.Attribute("Type")) { case "D": v = double.Parse(x.Value, c); break; case "I": v = short.Parse(x.Value, c); break; case "L": v = int.Parse(x.Value, c); break; }
            var u = (string)x.Attribute("Units");
            return new DynamicBlockReferenceProperty((string)x.Attribute("Name"), v, u == null ? DynamicBlockReferencePropertyUnitsType.NoUnits : (DynamicBlockReferencePropertyUnitsType)Enum.Parse(typeof(DynamicBlockReferencePropertyUnitsType), u));
        }
    }

    public class DynamicBlockReferencePropertyCollection : IEnumerable<DynamicBlockReferenceProperty>
    {
        readonly List<DynamicBlockReferenceProperty> items;
        internal DynamicBlockReferencePropertyCollection(List<DynamicBlockReferenceProperty> items) { this.items = items; }
        public IEnumerator<DynamicBlockReferenceProperty> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AttributeCollection : IEnumerable
    {
        readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            if (owner.database == null) throw new Runtime.Exception(ErrorStatus.NoDatabase, "eNoDatabase");
            owner.database.TransactionManager.Snapshot(owner);
            owner.database.AddObject(attribute, owner.ObjectId);
            owner.attributes.Add(attribute.ObjectId);
            return attribute.ObjectId;
        }
        public IEnumerator GetEnumerator() => owner.attributes.Where(id => !id.IsErased).ToList().GetEnumerator();
    }

    /// Insert of a block definition at Position, rotated about Z and scaled; attributes are owned objects.
    public class BlockReference : Entity
    {
        internal ObjectId blockId;
        internal List<ObjectId> attributes = new List<ObjectId>();
        internal List<DynamicBlockReferenceProperty> dynProps = new List<DynamicBlockReferenceProperty>();

        internal BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position; blockId = blockTableRecord;
            if (blockTableRecord.Object is BlockTableRecord b) dynProps = b.dynProps.Select(p => p.Copy()).ToList();
        }
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1, 1, 1);
        public string Name => (blockId.Object as BlockTableRecord)?.Name ?? "";
        public bool IsDynamicBlock => dynProps.Count > 0 || (blockId.Object as BlockTableRecord)?.IsDynamicBlock == true;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection => new DynamicBlockReferencePropertyCollection(dynProps);

        public Matrix3d BlockTransform
        {
            get
            {
                var origin = (blockId.Object as BlockTableRecord)?.Origin ?? Point3d.Origin;
                var s = ScaleFactors;
                // Rotation is only about the world Z axis and there is no Normal, whereas
                // AutoCAD's BlockTransform also accounts for the reference's own plane.
                return Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                    * Matrix3d.Scaling(s.X, s.Y, s.Z) * Matrix3d.Displacement(-origin.GetAsVector());
            }
        }

        internal override IEnumerable<ObjectId> OwnedIds() => attributes;

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            var pts = new List<Point3d>();
            if (blockId.Object is BlockTableRecord b)
                foreach (ObjectId id in b) if (id.Object is Entity e && !(e is AttributeDefinition)) pts.AddRange(e.ExtentPoints().Select(p => p.TransformBy(m)));
            foreach (var id in attributes) if (id.Object is Entity a && !a.erased) pts.AddRange(a.ExtentPoints());
            if (pts.Count == 0) pts.Add(Position);
            return pts;
        }

        internal override IEnumerable<Seg> Segs()
        {
            var m = BlockTransform;
            if (blockId.Object is BlockTableRecord b)
                foreach (ObjectId id in b) if (id.Object is Entity e) foreach (var s in e.Segs()) yield return s.Transformed(m);
        }

        public override void TransformBy(Matrix3d m)
        {
            base.TransformBy(m);
            var x = m.Apply(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0)); var k = m.Scale;
            Position = Position.TransformBy(m); Rotation = Math.Atan2(x.Y, x.X);
            ScaleFactors = new Scale3d(ScaleFactors.X * k, ScaleFactors.Y * k, ScaleFactors.Z * k);
            foreach (var id in attributes) if (id.Object is Entity a) a.TransformBy(m);
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Block", blockId.IsNull ? "" : blockId.Handle.ToString()); e.SetAttributeValue("Position", Position.ToXml());
            if (Rotation != 0) e.SetAttributeValue("Rotation", D(Rotation));
            if (ScaleFactors.X != 1 || ScaleFactors.Y != 1 || ScaleFactors.Z != 1) e.SetAttributeValue("Scale", new Point3d(ScaleFactors.X, ScaleFactors.Y, ScaleFactors.Z).ToXml());
            foreach (var id in attributes) e.Add(new XElement("Attribute", new XAttribute("Id", id.Handle.ToString())));
            foreach (var p in dynProps) e.Add(p.ToXml());
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            blockId = r.Id((string)e.Attribute("Block")); Position = Point3d.FromXml((string)e.Attribute("Position"));
            Rotation = (double?)e.Attribute("Rotation") ?? 0;
            var s = (string)e.Attribute("Scale"); if (s != null) { var p = Point3d.FromXml(s); ScaleFactors = new Scale3d(p.X, p.Y, p.Z); }
            attributes = e.Elements("Attribute").Select(x => r.Id((string)x.Attribute("Id"))).ToList();
            dynProps = e.Elements("Property").Select(DynamicBlockReferenceProperty.FromXml).ToList();
        }
    }

    /// Multi-line text at Location; its box is TextHeight per line and about 0.8 TextHeight per character.
    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        public double TextHeight { get; set; } = 2.5;
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var lines = (Contents ?? "").Split(new[] { "\\P", "\n" }, StringSplitOptions.None);
            double w = 0.8 * TextHeight * lines.Max(l => l.Length), h = TextHeight * lines.Length;
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0); var down = new Vector3d(dir.Y, -dir.X, 0);
            yield return Location; yield return Location + dir * w; yield return Location + down * h; yield return Location + dir * w + down * h;
        }
        public override void TransformBy(Matrix3d m)
        {
            base.TransformBy(m);
            var x = m.Apply(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0));
            Location = Location.TransformBy(m); TextHeight *= m.Scale; Rotation = Math.Atan2(x.Y, x.X);
        }
        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Location", Location.ToXml()); e.SetAttributeValue("Height", D(TextHeight)); e.SetAttributeValue("Contents", Contents);
            if (Rotation != 0) e.SetAttributeValue("Rotation", D(Rotation));
            if (!TextStyleId.IsNull) e.SetAttributeValue("Style", TextStyleId.Handle.ToString());
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            Location = Point3d.FromXml((string)e.Attribute("Location")); TextHeight = (double?)e.Attribute("Height") ?? 2.5;
            Contents = (string)e.Attribute("Contents") ?? ""; Rotation = (double?)e.Attribute("Rotation") ?? 0; TextStyleId = r.Id((string)e.Attribute("Style"));
        }
    }

    public class Cell
    {
        public string TextString { get; set; } = "";
    }

    public class CellRange
    {
        readonly Table table;
        internal CellRange(Table table) { this.table = table; }
        public Cell this[int row, int column] => table.cells[row * table.NumColumns + column];
    }

    /// A table of text cells at Position, growing down and right; rows and columns have fixed sizes.
    public class Table : BlockReference
    {
        internal List<Cell> cells = new List<Cell>();
        internal int NumRows { get; private set; }
        internal int NumColumns { get; private set; }
        public ObjectId TableStyle { get; set; }
        public CellRange Cells => new CellRange(this);
        /// <summary>
        /// Every row is 9 units high and every column 63.5 units wide here; AutoCAD keeps a height
        /// and width for each row and column.
        /// </summary>
        internal const double RowHeight = 9, ColumnWidth = 63.5;

        public void SetSize(int rows, int columns)
        {
            database?.TransactionManager.Snapshot(this);
            var old = cells; var oldCols = NumColumns;
            cells = Enumerable.Range(0, rows * columns).Select(i => new Cell()).ToList();
            for (int r = 0; r < Math.Min(rows, NumRows); r++) for (int c = 0; c < Math.Min(columns, oldCols); c++) cells[r * columns + c] = old[r * oldCols + c];
            NumRows = rows; NumColumns = columns;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return Position; yield return Position + new Vector3d(NumColumns * ColumnWidth * ScaleFactors.X, -NumRows * RowHeight * ScaleFactors.Y, 0);
        }
        internal override IEnumerable<Seg> Segs() => Enumerable.Empty<Seg>();

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Rows", NumRows); e.SetAttributeValue("Columns", NumColumns);
            if (!TableStyle.IsNull) e.SetAttributeValue("TableStyle", TableStyle.Handle.ToString());
            for (int r = 0; r < NumRows; r++) e.Add(new XElement("Row", Enumerable.Range(0, NumColumns).Select(c => new XElement("Cell", cells[r * NumColumns + c].TextString))));
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            TableStyle = r.Id((string)e.Attribute("TableStyle"));
            SetSize((int?)e.Attribute("Rows") ?? 0, (int?)e.Attribute("Columns") ?? 0);
            int i = 0;
            foreach (var row in e.Elements("Row")) { int c = 0; foreach (var cell in row.Elements("Cell")) { if (c < NumColumns) cells[i * NumColumns + c].TextString = cell.Value; c++; } i++; }
        }
    }

    public enum AnnotativeStates { False = 1 }
    /// <summary>
    /// Only MTextContent is defined; AutoCAD's ContentType also has block, tolerance and no-content
    /// kinds.
    /// </summary>
    public enum ContentType { MTextContent = 2 }

    /// Leader lines from arrow points to the text at TextLocation.
    public class MLeader : Entity
    {
        internal List<Point3d> arrows = new List<Point3d>();
        MText mtext;
        public ObjectId MLeaderStyle { get; set; }
        public ContentType ContentType { get; set; } = ContentType.MTextContent;
        public MText MText { get => mtext == null ? null : (MText)mtext.Clone(); set => mtext = value == null ? null : (MText)value.Clone(); }
        public Point3d TextLocation { get => mtext?.Location ?? textLocation; set { textLocation = value; if (mtext != null) mtext.Location = value; } }
        Point3d textLocation;
        public int AddLeaderLine(Point3d point) { arrows.Add(point); return arrows.Count - 1; }

        internal override IEnumerable<Seg> Segs() => arrows.Select((a, i) => (Seg)new LineSeg(a, TextLocation, 0, 1));
        internal override IEnumerable<Point3d> ExtentPoints() => arrows.Concat(mtext?.ExtentPoints() ?? new[] { TextLocation });
        public override void TransformBy(Matrix3d m)
        {
            base.TransformBy(m);
            arrows = arrows.Select(p => p.TransformBy(m)).ToList(); textLocation = textLocation.TransformBy(m); mtext?.TransformBy(m);
        }
        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("TextLocation", TextLocation.ToXml()); e.SetAttributeValue("Contents", mtext?.Contents ?? "");
            if (!MLeaderStyle.IsNull) e.SetAttributeValue("Style", MLeaderStyle.Handle.ToString());
            foreach (var a in arrows) e.Add(new XElement("Arrow", new XAttribute("P", a.ToXml())));
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            mtext = new MText { Contents = (string)e.Attribute("Contents") ?? "" };
            TextLocation = Point3d.FromXml((string)e.Attribute("TextLocation")); MLeaderStyle = r.Id((string)e.Attribute("Style"));
            arrows = e.Elements("Arrow").Select(x => Point3d.FromXml((string)x.Attribute("P"))).ToList();
        }
    }

    /// Named style objects of the table-style and material dictionaries (only their names are used).
    internal class TableStyle : DBObject
    {
        public string Name { get; set; } = "";
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Name", Name); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r) { base.LoadFrom(e, r); Name = (string)e.Attribute("Name") ?? ""; }
    }

    internal class Material : TableStyle
    {
    }

    public class MLeaderStyle : DBObject
    {
        /// <summary>
        /// Internal, unlike AutoCAD's public MLeaderStyle constructor.
        /// </summary>
        internal MLeaderStyle() { }
        public string Name { get; set; } = "";
        public AnnotativeStates Annotative { get; set; } = AnnotativeStates.False;
        public double TextHeight { get; set; } = 2.5;
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Name", Name); e.SetAttributeValue("Annotative", Annotative); e.SetAttributeValue("TextHeight", TextHeight); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            Name = (string)e.Attribute("Name") ?? ""; TextHeight = (double?)e.Attribute("TextHeight") ?? 2.5;
            var a = (string)e.Attribute("Annotative"); if (a != null) Annotative = (AnnotativeStates)Enum.Parse(typeof(AnnotativeStates), a);
        }
    }
}
