// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): layouts, the layout manager and paper-space viewports.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class PlotSettings : DBObject
    {
    }

    public class Layout : PlotSettings
    {
        /// <summary>
        /// Internal in this stub, while AutoCAD's Layout has a public constructor.
        /// </summary>
        internal Layout() { }
        public string LayoutName { get; set; } = "";
        public int TabOrder { get; set; }
        public ObjectId BlockTableRecordId { get; set; }
        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Name", LayoutName); e.SetAttributeValue("TabOrder", TabOrder); e.SetAttributeValue("Block", BlockTableRecordId.Handle.ToString());
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            LayoutName = (string)e.Attribute("Name") ?? ""; TabOrder = (int?)e.Attribute("TabOrder") ?? 0; BlockTableRecordId = r.Id((string)e.Attribute("Block"));
        }
    }

    /// Layouts of the working database, kept in its ACAD_LAYOUT dictionary.
    public class LayoutManager : RXObject
    {
        public static LayoutManager Current { get; } = new LayoutManager();
        static Database Db => HostApplicationServices.WorkingDatabase;
        static DBDictionary Layouts => Db.LayoutDictionaryId.Object as DBDictionary;

        public int LayoutCount => Layouts.Count;
        public ObjectId GetLayoutId(string name) => Layouts.Contains(name) ? Layouts.GetAt(name) : ObjectId.Null;

        /// New layout with a copy of the source layout's paper-space block.
        public void CopyLayout(string copyname, string newname)
        {
            var db = Db; var dict = Layouts;
            if (!dict.Contains(copyname)) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound");
            if (dict.Contains(newname)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName");
            var src = (Layout)dict.GetAt(copyname).Object;
            var srcBlock = (BlockTableRecord)src.BlockTableRecordId.Object;
            var bt = (BlockTable)db.BlockTableId.Object;
            var n = 0; while (bt.Has("*Paper_Space" + n)) n++;
            var block = new BlockTableRecord { Name = "*Paper_Space" + n };
            bt.AddRecord(block);
            var map = new IdMapping();
            foreach (ObjectId id in srcBlock) id.Object.DeepCloneCore(block, map, true);
            foreach (var p in map.pairs.Values.ToList()) p.Value.Object.TranslateIds(map);
            dict.database.TransactionManager.Snapshot(dict);
            var layout = new Layout { LayoutName = newname, TabOrder = dict.Count, BlockTableRecordId = block.ObjectId };
            dict.SetAt(newname, layout);
            block.layoutId = layout.ObjectId;
        }
    }

    public class Viewport : Entity
    {
        /// <summary>
        /// Internal in this stub, unlike AutoCAD, where Viewport has a public parameterless
        /// constructor; code outside this assembly cannot create one.
        /// </summary>
        internal Viewport() { }
        public Point3d CenterPoint { get; set; }
        public double Width { get; set; } = 100;
        public double Height { get; set; } = 100;
        public bool Locked { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public Point3d ViewTarget { get; set; }
        public Point2d ViewCenter { get; set; }
        public double TwistAngle { get; set; }
        public double CustomScale { get; set; } = 1;

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return CenterPoint + new Vector3d(-Width / 2, -Height / 2, 0); yield return CenterPoint + new Vector3d(Width / 2, Height / 2, 0);
        }
        public override void TransformBy(Matrix3d m) { base.TransformBy(m); CenterPoint = CenterPoint.TransformBy(m); Width *= m.Scale; Height *= m.Scale; }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Center", CenterPoint.ToXml()); e.SetAttributeValue("Width", D(Width)); e.SetAttributeValue("Height", D(Height));
            e.SetAttributeValue("ViewCenter", D(ViewCenter.X) + "," + D(ViewCenter.Y)); e.SetAttributeValue("ViewTarget", ViewTarget.ToXml());
            e.SetAttributeValue("ViewDirection", Point3d.Origin.Add(ViewDirection).ToXml()); e.SetAttributeValue("Twist", D(TwistAngle));
            e.SetAttributeValue("Scale", D(CustomScale)); if (Locked) e.SetAttributeValue("Locked", true);
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            CenterPoint = Point3d.FromXml((string)e.Attribute("Center")); Width = (double?)e.Attribute("Width") ?? 100; Height = (double?)e.Attribute("Height") ?? 100;
            var vc = Point3d.FromXml((string)e.Attribute("ViewCenter")); ViewCenter = new Point2d(vc.X, vc.Y);
            ViewTarget = Point3d.FromXml((string)e.Attribute("ViewTarget"));
            var vd = (string)e.Attribute("ViewDirection"); if (vd != null) ViewDirection = Point3d.FromXml(vd).GetAsVector();
            TwistAngle = (double?)e.Attribute("Twist") ?? 0; CustomScale = (double?)e.Attribute("Scale") ?? 1; Locked = (bool?)e.Attribute("Locked") ?? false;
        }
    }
}
