// Stand-in for the CAD host's civil extension (Autodesk.Civil.DatabaseServices.Styles): styles, label styles, parts lists with their families and sizes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using CadHost;

namespace Autodesk.Civil.DatabaseServices.Styles
{
    /// A named style; saved as an element of its class name with attribute Name.
    public abstract class StyleBase : DBObject
    {
        public string Name { get; set; } = "";

        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Name", Name); }
        internal override void LoadFrom(XElement e, DrawingReader r) { base.LoadFrom(e, r); Name = (string)e.Attribute("Name") ?? ""; }
    }

    public class PipeStyle : StyleBase { }
    public class StructureStyle : StyleBase { }
    public class ProfileStyle : StyleBase { }
    public class SurfaceStyle : StyleBase { }
    public class FeatureLineStyle : StyleBase { }
    public class ProfileLabelSetStyle : StyleBase { }
    public abstract class RuleSetStyle : StyleBase { }
    public class PipeRuleSetStyle : RuleSetStyle { }
    public class StructureRuleSetStyle : RuleSetStyle { }

    /// Kind (PipePlanProfile, PipeCrossProfile or Structure) says which collection holds it; Children lists child style handles.
    public class LabelStyle : StyleBase
    {
        internal string kind = "";
        internal List<ObjectId> children = new List<ObjectId>();
        public int ChildrenCount => children.Count;
        public ObjectId this[int index] => children[index];

        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Kind", kind); CivilXml.SetIds(e, "Children", children); }
        internal override void LoadFrom(XElement e, DrawingReader r) { base.LoadFrom(e, r); kind = (string)e.Attribute("Kind") ?? ""; children = CivilXml.Ids(e, "Children", r); }
    }

    /// The styles of one kind in a drawing, in handle order, enumerated as ids.
    public abstract class StyleCollectionBase : IEnumerable<ObjectId>
    {
        readonly Database db;
        readonly Func<DBObject, bool> match;
        internal StyleCollectionBase(Database db, Func<DBObject, bool> match) { this.db = db; this.match = match; }

        IEnumerable<StyleBase> Items => db.Objects.Where(o => !o.IsErased && match(o)).OfType<StyleBase>().OrderBy(o => o.Handle.Value);
        public bool Contains(string name) => Items.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        public ObjectId this[string name] => (Items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException("no style named " + name)).ObjectId;
        public IEnumerator<ObjectId> GetEnumerator() => Items.Select(s => s.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class PipeStyleCollection : StyleCollectionBase { internal PipeStyleCollection(Database db) : base(db, o => o is PipeStyle) { } }
    public sealed class StructureStyleCollection : StyleCollectionBase { internal StructureStyleCollection(Database db) : base(db, o => o is StructureStyle) { } }
    public sealed class ProfileStyleCollection : StyleCollectionBase { internal ProfileStyleCollection(Database db) : base(db, o => o is ProfileStyle) { } }
    public sealed class SurfaceStyleCollection : StyleCollectionBase { internal SurfaceStyleCollection(Database db) : base(db, o => o is SurfaceStyle) { } }
    public sealed class FeatureLineStyleCollection : StyleCollectionBase { internal FeatureLineStyleCollection(Database db) : base(db, o => o is FeatureLineStyle) { } }
    public sealed class ProfileLabelSetStyleCollection : StyleCollectionBase { internal ProfileLabelSetStyleCollection(Database db) : base(db, o => o is ProfileLabelSetStyle) { } }
    public sealed class PipeRuleSetStyleCollection : StyleCollectionBase { internal PipeRuleSetStyleCollection(Database db) : base(db, o => o is PipeRuleSetStyle) { } }
    public sealed class StructureRuleSetStyleCollection : StyleCollectionBase { internal StructureRuleSetStyleCollection(Database db) : base(db, o => o is StructureRuleSetStyle) { } }
    public sealed class PartsListCollection : StyleCollectionBase { internal PartsListCollection(Database db) : base(db, o => o is PartsList) { } }
    public sealed class LabelStyleCollection : StyleCollectionBase { internal LabelStyleCollection(Database db, string kind) : base(db, o => o is LabelStyle l && l.kind == kind) { } }

    public class StylesRoot
    {
        readonly Database db;
        internal StylesRoot(Database db) { this.db = db; }
        public PipeStyleCollection PipeStyles => new PipeStyleCollection(db);
        public StructureStyleCollection StructureStyles => new StructureStyleCollection(db);
        public ProfileStyleCollection ProfileStyles => new ProfileStyleCollection(db);
        public SurfaceStyleCollection SurfaceStyles => new SurfaceStyleCollection(db);
        public FeatureLineStyleCollection FeatureLineStyles => new FeatureLineStyleCollection(db);
        public PipeRuleSetStyleCollection PipeRuleSetStyles => new PipeRuleSetStyleCollection(db);
        public StructureRuleSetStyleCollection StructureRuleSetStyles => new StructureRuleSetStyleCollection(db);
        public PartsListCollection PartsListSet => new PartsListCollection(db);
        public LabelStylesRoot LabelStyles => new LabelStylesRoot(db);
        public LabelSetStylesRoot LabelSetStyles => new LabelSetStylesRoot(db);
    }

    public class LabelStylesRoot
    {
        readonly Database db;
        internal LabelStylesRoot(Database db) { this.db = db; }
        public LabelStylesPipeRoot PipeLabelStyles => new LabelStylesPipeRoot(db);
        public LabelStylesStructureRoot StructureLabelStyles => new LabelStylesStructureRoot(db);
    }

    public class LabelStylesPipeRoot
    {
        readonly Database db;
        internal LabelStylesPipeRoot(Database db) { this.db = db; }
        public LabelStyleCollection PlanProfileLabelStyles => new LabelStyleCollection(db, "PipePlanProfile");
        public LabelStyleCollection CrossProfileLabelStyles => new LabelStyleCollection(db, "PipeCrossProfile");
    }

    public class LabelStylesStructureRoot
    {
        readonly Database db;
        internal LabelStylesStructureRoot(Database db) { this.db = db; }
        public LabelStyleCollection LabelStyles => new LabelStyleCollection(db, "Structure");
    }

    public class LabelSetStylesRoot
    {
        readonly Database db;
        internal LabelSetStylesRoot(Database db) { this.db = db; }
        public ProfileLabelSetStyleCollection ProfileLabelSetStyles => new ProfileLabelSetStyleCollection(db);
    }

    /// Families lists the handles of its PartFamily objects.
    public class PartsList : StyleBase
    {
        internal List<ObjectId> families = new List<ObjectId>();

        public ObjectIdCollection GetPartFamilyIdsByDomain(DomainType domain) =>
            new ObjectIdCollection(families.Where(id => id.Object is PartFamily f && !f.IsErased && f.Domain == domain).ToArray());

        internal override void SaveTo(XElement e) { base.SaveTo(e); CivilXml.SetIds(e, "Families", families); }
        internal override void LoadFrom(XElement e, DrawingReader r) { base.LoadFrom(e, r); families = CivilXml.Ids(e, "Families", r); }
    }

    /// Attributes Name, Domain, PartType, Sizes (handles of its PartSize objects).
    public class PartFamily : DBObject
    {
        internal List<ObjectId> sizes = new List<ObjectId>();
        internal PartType partType;
        public string Name { get; set; } = "";
        public DomainType Domain { get; set; }
        public int PartSizeCount => sizes.Count;
        public ObjectId this[int index] => sizes[index];

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Name", Name); e.SetAttributeValue("Domain", Domain); e.SetAttributeValue("PartType", partType);
            CivilXml.SetIds(e, "Sizes", sizes);
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            Name = (string)e.Attribute("Name") ?? "";
            Domain = CivilXml.Enum(e, "Domain", DomainType.Pipe);
            partType = CivilXml.Enum(e, "PartType", Domain == DomainType.Pipe ? PartType.Pipe : PartType.StructJunction);
            sizes = CivilXml.Ids(e, "Sizes", r);
        }
    }

    /// One catalogue size: its default style, rules, material, pay items and the dimensions its parts take.
    public class PartSize : DBObject
    {
        internal SweptShapeType shape;
        internal BoundingShapeType boundingShape = BoundingShapeType.Cylinder;
        internal double innerDiameterOrWidth, innerHeight, wallThickness, innerLength, floorThickness, headwallBaseWidth, headwallBaseThickness;
        public string Name { get; set; } = "";
        public ObjectId PartStyleId { get; set; }
        public ObjectId RulesStyleId { get; set; }
        public ObjectId MaterialStyleId { get; set; }
        public string[] PayItems { get; set; } = new string[0];

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Name", Name);
            CivilXml.SetId(e, "Style", PartStyleId); CivilXml.SetId(e, "Rules", RulesStyleId); CivilXml.SetId(e, "Material", MaterialStyleId);
            if (PayItems.Length > 0) e.SetAttributeValue("PayItems", string.Join(";", PayItems));
            e.SetAttributeValue("Shape", shape); e.SetAttributeValue("BoundingShape", boundingShape);
            CivilXml.SetNumbers(e, ("InnerDiameterOrWidth", innerDiameterOrWidth), ("InnerHeight", innerHeight), ("WallThickness", wallThickness),
                ("InnerLength", innerLength), ("FloorThickness", floorThickness), ("HeadwallBaseWidth", headwallBaseWidth), ("HeadwallBaseThickness", headwallBaseThickness));
        }

        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            Name = (string)e.Attribute("Name") ?? "";
            PartStyleId = r.Id((string)e.Attribute("Style")); RulesStyleId = r.Id((string)e.Attribute("Rules")); MaterialStyleId = r.Id((string)e.Attribute("Material"));
            PayItems = ((string)e.Attribute("PayItems") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            shape = CivilXml.Enum(e, "Shape", SweptShapeType.Circular);
            boundingShape = CivilXml.Enum(e, "BoundingShape", BoundingShapeType.Cylinder);
            innerDiameterOrWidth = CivilXml.Number(e, "InnerDiameterOrWidth");
            innerHeight = CivilXml.Number(e, "InnerHeight", shape == SweptShapeType.Circular ? innerDiameterOrWidth : 0);
            wallThickness = CivilXml.Number(e, "WallThickness");
            innerLength = CivilXml.Number(e, "InnerLength", innerDiameterOrWidth);
            floorThickness = CivilXml.Number(e, "FloorThickness");
            headwallBaseWidth = CivilXml.Number(e, "HeadwallBaseWidth");
            headwallBaseThickness = CivilXml.Number(e, "HeadwallBaseThickness");
        }
    }
}
