// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): 3d solids (frustums) and planar regions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// A frustum about its local Z axis, centred on its local origin, placed in the world by Placement.
    public class Solid3d : Entity
    {
        internal double height, bottomRadius, bottomYRadius, topRadius;
        internal Matrix3d Placement = Matrix3d.Identity;

        public Solid3d() { }
        /// <summary>
        /// yRadius is kept in bottomYRadius, but Rims, the extents and SaveTo use only xRadius, so
        /// the solid here always has circular rims. AutoCAD's CreateFrustum builds an elliptical
        /// frustum when xRadius and yRadius differ.
        /// </summary>
        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            database?.TransactionManager.Snapshot(this);
            this.height = height; bottomRadius = xRadius; bottomYRadius = yRadius; topRadius = topXRadius; Placement = Matrix3d.Identity;
        }

        /// The bottom and top circles (a cone apex when a radius is zero).
        internal IEnumerable<CircularArc3d> Rims()
        {
            var cs = Placement.CoordinateSystem3d; var z = Placement.Apply(Vector3d.ZAxis).GetNormal(); var x = Placement.Apply(Vector3d.XAxis);
            var k = x.Length;
            if (bottomRadius > 0) yield return new CircularArc3d(Point3d.Origin.Add(-Vector3d.ZAxis * (height / 2)).TransformBy(Placement), z, x, bottomRadius * k, 0, 2 * Math.PI);
            if (topRadius > 0) yield return new CircularArc3d(Point3d.Origin.Add(Vector3d.ZAxis * (height / 2)).TransformBy(Placement), z, x, topRadius * k, 0, 2 * Math.PI);
        }
        internal Point3d BaseCenter => new Point3d(0, 0, -height / 2).TransformBy(Placement);
        internal Vector3d Axis => Placement.Apply(Vector3d.ZAxis * height);

        internal override IEnumerable<Point3d> ExtentPoints() =>
            Rims().SelectMany(r => Enumerable.Range(0, 64).Select(i => r.EvaluatePoint(i * Math.PI / 32)))
                .Concat(new[] { BaseCenter, BaseCenter + Axis });

        public override void TransformBy(Matrix3d m) { base.TransformBy(m); Placement = m * Placement; }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Height", D(height)); e.SetAttributeValue("Radius", D(bottomRadius)); e.SetAttributeValue("TopRadius", D(topRadius));
            var cs = Placement.CoordinateSystem3d;
            e.SetAttributeValue("Origin", cs.Origin.ToXml()); e.SetAttributeValue("XAxis", Point3d.Origin.Add(cs.Xaxis).ToXml()); e.SetAttributeValue("YAxis", Point3d.Origin.Add(cs.Yaxis).ToXml());
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            height = (double)e.Attribute("Height"); bottomRadius = bottomYRadius = (double)e.Attribute("Radius"); topRadius = (double?)e.Attribute("TopRadius") ?? bottomRadius;
            var o = Point3d.FromXml((string)e.Attribute("Origin"));
            var x = e.Attribute("XAxis") == null ? Vector3d.XAxis : Point3d.FromXml((string)e.Attribute("XAxis")).GetAsVector();
            var y = e.Attribute("YAxis") == null ? Vector3d.YAxis : Point3d.FromXml((string)e.Attribute("YAxis")).GetAsVector();
            Placement = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, o, x, y, x.CrossProduct(y));
        }
    }

    /// <summary>
    /// Only union is defined here, while AutoCAD's enum also has intersect and subtract.
    /// </summary>
    public enum BooleanOperationType { BoolUnite = 0 }

    /// A planar area bounded by closed polygons (arcs kept as short chords).
    public class Region : Entity
    {
        internal Region() { }
        internal List<Point3d[]> loops = new List<Point3d[]>();

        /// <summary>
        /// Each loop's shoelace area is taken from X and Y alone, and the absolute values of all
        /// loops are added. A region out of the XY plane, or one with an inner loop, therefore
        /// gives a different number than AutoCAD, whose Area is the region's true planar area.
        /// </summary>
        public double Area => loops.Sum(l => Math.Abs(Enumerable.Range(0, l.Length).Sum(i => l[i].X * l[(i + 1) % l.Length].Y - l[(i + 1) % l.Length].X * l[i].Y)) / 2);

        /// Unites with the other region where their boxes do not meet (the other one is emptied); overlapping shapes are not supported.
        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            if (operation != BooleanOperationType.BoolUnite || loops.Count > 0 && otherRegion.loops.Count > 0 && Overlap(GeometricExtents, otherRegion.GeometricExtents))
                throw new Runtime.Exception(ErrorStatus.NotApplicable, "eNotApplicable");
            database?.TransactionManager.Snapshot(this);
            loops.AddRange(otherRegion.loops); otherRegion.loops = new List<Point3d[]>();
        }
        static bool Overlap(Extents3d a, Extents3d b) => a.MinPoint.X < b.MaxPoint.X && b.MinPoint.X < a.MaxPoint.X && a.MinPoint.Y < b.MaxPoint.Y && b.MinPoint.Y < a.MaxPoint.Y;

        internal override IEnumerable<Point3d> ExtentPoints() => loops.SelectMany(l => l);
        internal override IEnumerable<Seg> Segs() => loops.SelectMany(l => Enumerable.Range(0, l.Length).Select(i => (Seg)new LineSeg(l[i], l[(i + 1) % l.Length], i, i + 1)));
        public override void TransformBy(Matrix3d m) { base.TransformBy(m); loops = loops.Select(l => l.Select(p => p.TransformBy(m)).ToArray()).ToList(); }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            foreach (var l in loops) e.Add(new XElement("Loop", l.Select(p => new XElement("V", new XAttribute("P", p.ToXml())))));
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            loops = e.Elements("Loop").Select(l => l.Elements("V").Select(v => Point3d.FromXml((string)v.Attribute("P"))).ToArray()).ToList();
        }
    }
}
