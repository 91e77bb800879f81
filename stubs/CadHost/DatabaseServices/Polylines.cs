// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): light-weight 2d polylines (with bulges) and 2d/3d vertex polylines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4, Arc3Points = 5 }
    public enum Poly3dType { SimplePoly = 0 }
    public enum Vertex2dType { SplineControlVertex = 1 }

    /// Polyline in the XY plane at Elevation; vertex i is at parameter i, arcs given by bulges.
    public class Polyline : Curve
    {
        internal struct V { public Point2d P; public double B, SW, EW; }
        internal List<V> verts = new List<V>();
        bool closed;

        public Polyline() { }
        public int NumberOfVertices => verts.Count;
        public override bool Closed { get => closed; set { database?.TransactionManager.Snapshot(this); closed = value; } }
        public double Elevation { get; set; }
        public double ConstantWidth
        {
            get => verts.Count > 0 && verts.All(v => v.SW == verts[0].SW && v.EW == verts[0].SW) ? verts[0].SW : 0;
            set { database?.TransactionManager.Snapshot(this); for (int i = 0; i < verts.Count; i++) { var v = verts[i]; v.SW = v.EW = value; verts[i] = v; } }
        }

        void Edit(Action a) { database?.TransactionManager.Snapshot(this); a(); }
        void Check(int i) { if (i < 0 || i >= verts.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex, "eInvalidIndex"); }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            Edit(() => verts.Insert(index, new V { P = pt, B = bulge, SW = startWidth, EW = endWidth }));
        public Point2d GetPoint2dAt(int index) { Check(index); return verts[index].P; }
        public Point3d GetPoint3dAt(int index) { Check(index); return new Point3d(verts[index].P.X, verts[index].P.Y, Elevation); }
        /// <summary>
        /// Internal in this stub; AutoCAD's Polyline exposes SetPointAt publicly.
        /// </summary>
        internal void SetPointAt(int index, Point2d pt) { Check(index); Edit(() => { var v = verts[index]; v.P = pt; verts[index] = v; }); }
        public double GetBulgeAt(int index) { Check(index); return verts[index].B; }
        public void SetBulgeAt(int index, double bulge) { Check(index); Edit(() => { var v = verts[index]; v.B = bulge; verts[index] = v; }); }

        int SegCount => verts.Count < 2 ? 0 : closed ? verts.Count : verts.Count - 1;

        public SegmentType GetSegmentType(int index)
        {
            if (verts.Count == 1 && index == 0) return SegmentType.Point;
            if (index < 0 || index >= SegCount) return SegmentType.Empty;
            var a = verts[index].P; var b = verts[(index + 1) % verts.Count].P;
            if (a.GetDistanceTo(b) < 1e-12) return SegmentType.Coincident;
            return Math.Abs(verts[index].B) < 1e-12 ? SegmentType.Line : SegmentType.Arc;
        }

        Seg SegOf(int i)
        {
            var a = GetPoint3dAt(i); var b = GetPoint3dAt((i + 1) % verts.Count); var bulge = verts[i].B;
            if (Math.Abs(bulge) < 1e-12 || a.DistanceTo(b) < 1e-12) return new LineSeg(a, b, i, i + 1);
            double theta = 4 * Math.Atan(bulge), half = a.DistanceTo(b) / 2, r = Math.Abs(half / Math.Sin(theta / 2)), h = half / Math.Tan(theta / 2);
            var mid = a + (b - a) / 2; var dir = (b - a).GetNormal(); var left = new Vector3d(-dir.Y, dir.X, 0);
            var c = mid + left * h;
            return new ArcSeg(c, r, bulge > 0 ? Vector3d.ZAxis : -Vector3d.ZAxis, a - c, 0, Math.Abs(theta), i, i + 1);
        }

        internal override IEnumerable<Seg> Segs()
        {
            if (verts.Count == 1) { var p = GetPoint3dAt(0); yield return new LineSeg(p, p, 0, 0); }
            for (int i = 0; i < SegCount; i++) yield return SegOf(i);
        }

        public override double StartParam => 0;
        public override double EndParam => SegCount;
        public override double Length => SegCount == 0 ? 0 : base.Length;
        public override Point3d StartPoint { get => GetPoint3dAt(0); set => SetPointAt(0, new Point2d(value.X, value.Y)); }
        public override Point3d EndPoint { get => closed ? GetPoint3dAt(0) : GetPoint3dAt(verts.Count - 1); set => SetPointAt(verts.Count - 1, new Point2d(value.X, value.Y)); }

        public LineSegment3d GetLineSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Line && GetSegmentType(index) != SegmentType.Coincident) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput");
            var s = (LineSeg)SegOf(index); return new LineSegment3d(s.A, s.B);
        }
        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput");
            var s = (ArcSeg)SegOf(index); return new CircularArc3d(s.At(s.P0), s.At((s.P0 + s.P1) / 2), s.At(s.P1));
        }
        public CircularArc2d GetArcSegment2dAt(int index)
        {
            var a = GetArcSegmentAt(index); Point2d p(Point3d q) => new Point2d(q.X, q.Y);
            return new CircularArc2d(p(a.StartPoint), p(a.EvaluatePoint(a.EndAngle / 2)), p(a.EndPoint));
        }

        public override void ReverseCurve() => Edit(() =>
        {
            var n = verts.Count; var rev = new List<V>();
            for (int i = n - 1; i >= 0; i--)
            {
                var v = verts[i];
                var prev = closed ? verts[(i - 1 + n) % n] : i > 0 ? verts[i - 1] : default(V);
                rev.Add(new V { P = v.P, B = -prev.B, SW = prev.EW, EW = prev.SW });
            }
            verts = rev;
        });

        public override void Extend(bool extendStart, Point3d toPoint) => Edit(() =>
        {
            int i = extendStart ? 0 : verts.Count - 1; var v = verts[i]; v.P = new Point2d(toPoint.X, toPoint.Y); verts[i] = v;
        });

        /// <summary>
        /// No check for non-uniform scaling in this stub; AutoCAD's Polyline rejects such a matrix
        /// with eCannotScaleNonUniformly.
        /// </summary>
        public override void TransformBy(Matrix3d m)
        {
            base.TransformBy(m);
            var mirror = m.Apply(Vector3d.XAxis).CrossProduct(m.Apply(Vector3d.YAxis)).Z < 0;
            double elev = Elevation;
            for (int i = 0; i < verts.Count; i++)
            {
                var v = verts[i]; var p = new Point3d(v.P.X, v.P.Y, Elevation).TransformBy(m);
                v.P = new Point2d(p.X, p.Y); if (mirror) v.B = -v.B; verts[i] = v; elev = p.Z;
            }
            Elevation = elev;
        }

        internal override Curve SubCurve(double p0, double p1)
        {
            var pl = CopyProps(new Polyline { Elevation = Elevation });
            int i0 = (int)Math.Floor(p0), i1 = (int)Math.Ceiling(p1);
            for (int i = i0; i <= i1; i++)
            {
                double a = Math.Max(p0, i), b = Math.Min(p1, i + 1);
                var pt = GetPointAtParameter(Math.Min(a, EndParam));
                double bulge = 0;
                if (b > a && i < SegCount && verts[i % verts.Count].B != 0) bulge = Math.Tan(Math.Atan(verts[i % verts.Count].B) * (b - a));
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(pt.X, pt.Y), b > a ? bulge : 0, 0, 0);
                if (i + 1 > p1 || b >= p1) { var e = GetPointAtParameter(p1); if (b > a) pl.AddVertexAt(pl.NumberOfVertices, new Point2d(e.X, e.Y), 0, 0, 0); break; }
            }
            return pl;
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            if (closed) e.SetAttributeValue("Closed", true);
            if (Elevation != 0) e.SetAttributeValue("Elevation", D(Elevation));
            foreach (var v in verts)
            {
                var x = new XElement("V", new XAttribute("P", D(v.P.X) + "," + D(v.P.Y)));
                if (v.B != 0) x.SetAttributeValue("Bulge", D(v.B));
                if (v.SW != 0) x.SetAttributeValue("StartWidth", D(v.SW));
                if (v.EW != 0) x.SetAttributeValue("EndWidth", D(v.EW));
                e.Add(x);
            }
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            closed = (bool?)e.Attribute("Closed") ?? false;
            Elevation = (double?)e.Attribute("Elevation") ?? 0;
            verts = e.Elements("V").Select(x =>
            {
                var p = Point3d.FromXml((string)x.Attribute("P"));
                return new V { P = new Point2d(p.X, p.Y), B = (double?)x.Attribute("Bulge") ?? 0, SW = (double?)x.Attribute("StartWidth") ?? 0, EW = (double?)x.Attribute("EndWidth") ?? 0 };
            }).ToList();
        }
    }

    public abstract class Vertex : Entity
    {
        public Point3d Position { get; set; }
        internal override IEnumerable<Point3d> ExtentPoints() { yield return Position; }
        public override void TransformBy(Matrix3d m) { base.TransformBy(m); Position = Position.TransformBy(m); }
    }

    public class PolylineVertex3d : Vertex
    {
        /// <summary>
        /// Internal in this stub; AutoCAD's PolylineVertex3d has a public parameterless
        /// constructor.
        /// </summary>
        internal PolylineVertex3d() { }
        public PolylineVertex3d(Point3d position) { Position = position; }
    }

    public class Vertex2d : Vertex
    {
        /// <summary>
        /// Internal in this stub; AutoCAD's Vertex2d has a public constructor.
        /// </summary>
        internal Vertex2d() { }
        public Vertex2dType VertexType { get; set; }
    }

    /// Polyline whose vertices are objects it owns; vertex i is at parameter i.
    public abstract class VertexPolyline<TV> : Curve, IEnumerable where TV : Vertex
    {
        internal List<ObjectId> vertexIds = new List<ObjectId>();
        internal List<TV> pending = new List<TV>();
        bool closed;
        public override bool Closed { get => closed; set { database?.TransactionManager.Snapshot(this); closed = value; } }
        internal IEnumerable<TV> Vertices => vertexIds.Select(id => id.Object as TV).Where(v => v != null && !v.erased).Concat(pending);

        internal void Append(TV v)
        {
            database?.TransactionManager.Snapshot(this);
            if (database == null) pending.Add(v);
            else { database.AddObject(v, ObjectId); vertexIds.Add(v.ObjectId); }
        }
        internal override void Added()
        {
            foreach (var v in pending) { database.AddObject(v, ObjectId); vertexIds.Add(v.ObjectId); }
            pending.Clear();
        }
        internal override IEnumerable<ObjectId> OwnedIds() => vertexIds;
        public IEnumerator GetEnumerator() => vertexIds.Where(id => !id.IsErased).ToList().GetEnumerator();

        internal override IEnumerable<Seg> Segs()
        {
            var p = Vertices.Select(v => v.Position).ToList();
            if (p.Count == 1) yield return new LineSeg(p[0], p[0], 0, 0);
            for (int i = 0; i + 1 < p.Count; i++) yield return new LineSeg(p[i], p[i + 1], i, i + 1);
            if (closed && p.Count > 2) yield return new LineSeg(p[p.Count - 1], p[0], p.Count - 1, p.Count);
        }
        public override void TransformBy(Matrix3d m) { base.TransformBy(m); foreach (var v in Vertices.ToList()) v.TransformBy(m); }
        public override void ReverseCurve()
        {
            database?.TransactionManager.Snapshot(this);
            var pos = Vertices.Select(v => v.Position).Reverse().ToList(); int i = 0;
            foreach (var v in Vertices.ToList()) { database?.TransactionManager.Snapshot(v); v.Position = pos[i++]; }
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            if (closed) e.SetAttributeValue("Closed", true);
            foreach (var v in Vertices) e.Add(new XElement("V", new XAttribute("P", v.Position.ToXml())));
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            closed = (bool?)e.Attribute("Closed") ?? false;
            vertexIds.Clear();
            foreach (var x in e.Elements("V")) { var v = NewVertex(); v.Position = Point3d.FromXml((string)x.Attribute("P")); Append(v); }
        }
        internal abstract TV NewVertex();
    }

    public class Polyline3d : VertexPolyline<PolylineVertex3d>
    {
        public Polyline3d() { }
        public Polyline3d(Poly3dType polyType, Point3dCollection vertices, bool closed)
        {
            foreach (Point3d p in vertices) Append(new PolylineVertex3d(p));
            Closed = closed;
        }
        /// <summary>
        /// Before the polyline is in a database, the vertex is only queued and the returned id is
        /// null. AutoCAD requires the polyline to be database-resident before a vertex is appended.
        /// </summary>
        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend) { Append(vertexToAppend); return vertexToAppend.ObjectId; }
        internal override PolylineVertex3d NewVertex() => new PolylineVertex3d();
    }

    public class Polyline2d : VertexPolyline<Vertex2d>
    {
        /// <summary>
        /// Internal in this stub; AutoCAD's Polyline2d has public constructors.
        /// </summary>
        internal Polyline2d() { }
        internal override Vertex2d NewVertex() => new Vertex2d();
    }
}
