// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): curves (lines, arcs, circles, ellipses, polylines) and their geometry queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// A curve whose parameters, distances and closest points are worked out from its line/arc pieces.
    public abstract class Curve : Entity
    {
        internal List<Seg> SegList() { var l = Segs().ToList(); if (l.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eDegenerateGeometry"); return l; }
        Seg SegAt(double param, List<Seg> l) => l.FirstOrDefault(s => param <= s.P1 + 1e-12) ?? l[l.Count - 1];

        public virtual Point3d StartPoint { get => GetPointAtParameter(StartParam); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual Point3d EndPoint { get => GetPointAtParameter(EndParam); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual double StartParam => SegList()[0].P0;
        public virtual double EndParam => SegList().Last().P1;
        public virtual bool Closed { get => false; set { } }
        public virtual bool IsPeriodic => false;
        public virtual double Length => SegList().Sum(s => s.Length);

        public virtual Point3d GetPointAtParameter(double value)
        {
            var l = SegList();
            if (value < l[0].P0 - 1e-9 || value > l.Last().P1 + 1e-9) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput");
            return SegAt(value, l).At(value);
        }

        public virtual double GetDistanceAtParameter(double value)
        {
            var l = SegList(); double d = 0;
            foreach (var s in l) { if (value <= s.P1 + 1e-12) return d + s.DistAt(Math.Max(s.P0, value)); d += s.Length; }
            return d;
        }

        /// <summary>
        /// Internal here, while AutoCAD's Curve.GetParameterAtDistance is public; a distance
        /// outside 0 to the summed piece lengths (with 1e-9 slack) throws eInvalidInput.
        /// </summary>
        internal double GetParameterAtDistance(double dist)
        {
            var l = SegList();
            if (dist < -1e-9 || dist > l.Sum(s => s.Length) + 1e-9) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput");
            foreach (var s in l) { if (dist <= s.Length + 1e-12) return s.ParamAtDist(Math.Max(0, dist)); dist -= s.Length; }
            return l.Last().P1;
        }

        public virtual Point3d GetPointAtDist(double value) => GetPointAtParameter(GetParameterAtDistance(value));

        public virtual double GetParameterAtPoint(Point3d point)
        {
            var l = SegList();
            var best = l.Select(s => s.ClosestParam(point, false)).OrderBy(p => SegAt(p, l).At(p).DistanceTo(point)).First();
            if (SegAt(best, l).At(best).DistanceTo(point) > 1e-6 * Math.Max(1, Length)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput");
            return best;
        }

        public virtual double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));

        public virtual Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            var l = SegList();
            return l.Select((s, i) => s.At(s.ClosestParam(givenPoint, extend && !Closed && (l.Count == 1 || (s is LineSeg && (i == 0 || i == l.Count - 1))))))
                .OrderBy(p => p.DistanceTo(givenPoint)).First();
        }

        /// Closest point when looking along the direction (the curve projected on the plane normal to it).
        public virtual Point3d GetClosestPointTo(Point3d givenPoint, Vector3d direction, bool extend)
        {
            var n = direction.GetNormal();
            Point3d flat(Point3d p) => p - n * (p - givenPoint).DotProduct(n);
            // The extend flag is ignored, and the result is the nearest of 201 evenly spaced
            // samples per piece, so it can miss the true point that AutoCAD computes exactly.
            Point3d best = StartPoint; double bd = double.MaxValue;
            var l = SegList();
            foreach (var s in l)
                for (int i = 0; i <= 200; i++)
                {
                    var p = s.At(s.P0 + (s.P1 - s.P0) * i / 200); var d = flat(p).DistanceTo(givenPoint);
                    if (d < bd) { bd = d; best = p; }
                }
            return best;
        }

        public virtual Vector3d GetFirstDerivative(double value) => SegAt(value, SegList()).Derivative(value);
        public Vector3d GetFirstDerivative(Point3d point) => GetFirstDerivative(GetParameterAtPoint(point));

        public virtual void ReverseCurve() => throw new Runtime.Exception(ErrorStatus.NotApplicable);

        /// The curve moved along the plane's normal onto the plane: lines, and arcs that lie parallel to it.
        public virtual Curve GetOrthoProjectedCurve(Plane planeToProjectOn)
        {
            var n = planeToProjectOn.Normal;
            Point3d onPlane(Point3d p) => p - n * (p - planeToProjectOn.Origin).DotProduct(n);
            if (this is Line line) return new Line(onPlane(line.StartPoint), onPlane(line.EndPoint));
            if (this is Arc arc && arc.Normal.IsParallelTo(n, Tolerance.Global)) return new Arc(onPlane(arc.Center), arc.Normal, arc.Radius, arc.StartAngle, arc.EndAngle);
            // Any other case throws eNotApplicable, including arcs tilted to the plane, whereas
            // AutoCAD projects any curve, returning a tilted arc as an ellipse.
            throw new Runtime.Exception(ErrorStatus.NotApplicable);
        }
        public virtual void Extend(bool extendStart, Point3d toPoint) => throw new Runtime.Exception(ErrorStatus.NotApplicable);

        /// Pieces of the curve between the given parameters (sorted, outside ones ignored).
        public virtual DBObjectCollection GetSplitCurves(DoubleCollection parameters)
        {
            var ps = parameters.Where(p => p > StartParam + 1e-9 && p < EndParam - 1e-9).OrderBy(p => p).Distinct().ToList();
            ps.Insert(0, StartParam); ps.Add(EndParam);
            var res = new DBObjectCollection();
            for (int i = 0; i + 1 < ps.Count; i++) res.Add(SubCurve(ps[i], ps[i + 1]));
            return res;
        }

        /// The part between two parameters as a new curve of the same kind where possible.
        internal virtual Curve SubCurve(double p0, double p1)
        {
            // Arc pieces become 16 chords and the result is a Polyline3d, so splitting a Circle or
            // an Ellipse yields polylines here, where AutoCAD returns arcs and elliptical arcs.
            var pts = new Point3dCollection();
            foreach (var s in SegList().Where(s => s.P1 > p0 && s.P0 < p1))
            {
                double a = Math.Max(p0, s.P0), b = Math.Min(p1, s.P1);
                int n = s is ArcSeg ? 16 : 1;
                for (int i = pts.Count == 0 ? 0 : 1; i <= n; i++) pts.Add(s.At(a + (b - a) * i / n));
            }
            return CopyProps(new Polyline3d(Poly3dType.SimplePoly, pts, false));
        }

        internal T CopyProps<T>(T e) where T : Entity { e.Layer = Layer; e.Color = Color; e.Linetype = Linetype; e.LineWeight = LineWeight; return e; }

        public static Curve CreateFromGeCurve(Curve3d geCurve)
        {
            switch (geCurve)
            {
                case ExternalCurve3d ext: return CreateFromGeCurve(ext.NativeCurve);
                case LineSegment3d l: return new Line(l.StartPoint, l.EndPoint);
                case CircularArc3d a:
                    if (Math.Abs(a.EndAngle - a.StartAngle - 2 * Math.PI) < 1e-12) return new Circle(a.Center, a.Normal, a.Radius);
                    var arc = new Arc(a.Center, a.Normal, a.Radius, 0, a.EndAngle - a.StartAngle);
                    arc.refOverride = a.EvaluatePoint(a.StartAngle) - a.Center; return arc;
                case EllipticalArc3d e: return new Ellipse(e.Center, e.Normal, e.MajorAxis * e.MajorRadius, e.MinorRadius / e.MajorRadius, e.StartAngle, e.EndAngle);
                // A spline becomes a Polyline3d through its Points, where AutoCAD returns a
                // Spline; types not matched above throw eNotApplicable.
                case SplineEntity3d s: return new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(s.Points.ToArray()), false);
            }
            throw new Runtime.Exception(ErrorStatus.NotApplicable);
        }
    }

    public class DBObjectCollection : DisposableWrapper, IEnumerable
    {
        /// <summary>
        /// Internal, unlike AutoCAD's public DBObjectCollection constructor.
        /// </summary>
        internal DBObjectCollection() { }
        readonly List<DBObject> items = new List<DBObject>();
        public int Add(DBObject o) { items.Add(o); return items.Count - 1; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }
        Point3d start, end;
        public override Point3d StartPoint { get => start; set { database?.TransactionManager.Snapshot(this); start = value; } }
        public override Point3d EndPoint { get => end; set { database?.TransactionManager.Snapshot(this); end = value; } }
        public Vector3d Delta => end - start;
        /// <summary>
        /// Always the Z axis and read-only here; AutoCAD's Line has a settable Normal.
        /// </summary>
        public Vector3d Normal => Vector3d.ZAxis;
        public double Thickness { get; set; }
        public double Angle => new Vector2d(end.X - start.X, end.Y - start.Y).Angle;
        public override double Length => start.DistanceTo(end);
        public override double StartParam => 0;
        public override double EndParam => Length;
        internal override IEnumerable<Seg> Segs() { yield return new LineSeg(start, end, 0, Length); }
        public override void TransformBy(Matrix3d m) { base.TransformBy(m); start = start.TransformBy(m); end = end.TransformBy(m); }
        public override void ReverseCurve() { database?.TransactionManager.Snapshot(this); var t = start; start = end; end = t; }
        public override void Extend(bool extendStart, Point3d toPoint) { database?.TransactionManager.Snapshot(this); if (extendStart) start = toPoint; else end = toPoint; }
        internal override Curve SubCurve(double p0, double p1) => CopyProps(new Line(GetPointAtParameter(p0), GetPointAtParameter(p1)));
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Start", start.ToXml()); e.SetAttributeValue("End", end.ToXml()); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            start = Point3d.FromXml((string)e.Attribute("Start")); end = Point3d.FromXml((string)e.Attribute("End"));
        }
    }

    /// Circular arc, counter-clockwise about Normal from StartAngle to EndAngle; the parameter is the angle.
    public class Arc : Curve
    {
        internal Vector3d? refOverride;
        /// <summary>
        /// Internal, unlike AutoCAD's public parameterless Arc constructor.
        /// </summary>
        internal Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        { Center = center; Normal = normal.GetNormal(); Radius = radius; StartAngle = startAngle; EndAngle = endAngle; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public double Thickness { get; set; }
        internal Vector3d Ref => refOverride ?? new Plane(Point3d.Origin, Normal).XAxisOf();
        double Sweep { get { var s = EndAngle - StartAngle; while (s <= 0) s += 2 * Math.PI; while (s > 2 * Math.PI) s -= 2 * Math.PI; return s; } }
        public double TotalAngle => Sweep;
        public override double Length => Radius * Sweep;
        public override double StartParam => StartAngle;
        public override double EndParam => StartAngle + Sweep;
        internal override IEnumerable<Seg> Segs() { yield return new ArcSeg(Center, Radius, Normal, Ref, StartAngle, StartAngle + Sweep, StartAngle, StartAngle + Sweep); }
        public override void TransformBy(Matrix3d m)
        {
            base.TransformBy(m);
            var s = (ArcSeg)Segs().First().Transformed(m);
            Center = s.C; Radius = s.R; Normal = s.N; refOverride = null;
            var r = Ref; var perp = Normal.CrossProduct(r);
            double ang(Vector3d v) => Math.Atan2(v.DotProduct(perp), v.DotProduct(r));
            var sweep = Sweep;
            StartAngle = ang(s.At(s.P0) - Center); EndAngle = StartAngle + sweep;
        }
        public override void ReverseCurve()
        {
            database?.TransactionManager.Snapshot(this);
            var sp = EndPoint - Center; var sweep = Sweep;
            Normal = -Normal;
            var r = Ref; var perp = Normal.CrossProduct(r);
            StartAngle = Math.Atan2(sp.DotProduct(perp), sp.DotProduct(r)); EndAngle = StartAngle + sweep;
        }
        internal override Curve SubCurve(double p0, double p1) => CopyProps(new Arc(Center, Normal, Radius, p0, p1) { refOverride = refOverride });
        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Center", Center.ToXml()); e.SetAttributeValue("Radius", D(Radius));
            e.SetAttributeValue("StartAngle", D(StartAngle)); e.SetAttributeValue("EndAngle", D(EndAngle));
            if (Normal != Vector3d.ZAxis) e.SetAttributeValue("Normal", Point3d.Origin.Add(Normal).ToXml());
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            Center = Point3d.FromXml((string)e.Attribute("Center")); Radius = (double)e.Attribute("Radius");
            StartAngle = (double)e.Attribute("StartAngle"); EndAngle = (double)e.Attribute("EndAngle");
            var n = (string)e.Attribute("Normal"); if (n != null) Normal = Point3d.FromXml(n).GetAsVector();
        }
    }

    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal.GetNormal(); Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double Thickness { get; set; }
        public double Diameter { get => 2 * Radius; set => Radius = value / 2; }
        public double Circumference { get => 2 * Math.PI * Radius; set => Radius = value / (2 * Math.PI); }
        public override bool Closed => true;
        public override bool IsPeriodic => true;
        public override double StartParam => 0;
        public override double EndParam => 2 * Math.PI;
        internal override IEnumerable<Seg> Segs() { yield return new ArcSeg(Center, Radius, Normal, new Plane(Point3d.Origin, Normal).XAxisOf(), 0, 2 * Math.PI, 0, 2 * Math.PI); }
        public override void TransformBy(Matrix3d m) { base.TransformBy(m); var s = (ArcSeg)Segs().First().Transformed(m); Center = s.C; Radius = s.R; Normal = s.N; }
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Center", Center.ToXml()); e.SetAttributeValue("Radius", D(Radius)); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            Center = Point3d.FromXml((string)e.Attribute("Center")); Radius = (double)e.Attribute("Radius");
        }
    }

    /// Ellipse; its pieces are short lines through points at the (eccentric-anomaly) parameter.
    public class Ellipse : Curve
    {
        /// <summary>
        /// Internal, unlike AutoCAD's public parameterless Ellipse constructor.
        /// </summary>
        internal Ellipse() { }
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        { Center = center; Normal = unitNormal.GetNormal(); MajorAxis = majorAxis; RadiusRatio = radiusRatio; StartAngle = startAngle; EndAngle = endAngle; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d MajorAxis { get; set; } = Vector3d.XAxis;
        public double RadiusRatio { get; set; } = 1;
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 2 * Math.PI;
        public Vector3d MinorAxis => Normal.CrossProduct(MajorAxis).GetNormal() * MinorRadius;
        public double MajorRadius => MajorAxis.Length;
        public double MinorRadius => MajorAxis.Length * RadiusRatio;
        double End => EndAngle <= StartAngle ? EndAngle + 2 * Math.PI : EndAngle;
        /// <summary>
        /// StartAngle and EndAngle are used directly as parameters, while AutoCAD treats angles and
        /// parameters as different values whenever RadiusRatio is not 1.
        /// </summary>
        public override double StartParam => StartAngle;
        public override double EndParam => End;
        public override bool Closed => Math.Abs(End - StartAngle - 2 * Math.PI) < 1e-9;
        Point3d At(double t) => Center + MajorAxis * Math.Cos(t) + MinorAxis * Math.Sin(t);
        internal override IEnumerable<Seg> Segs()
        {
            // Length, distances and closest points all come from 256 chords, so they fall slightly
            // short of AutoCAD's exact ellipse values; for a full unit circle the chord sum is
            // 512·sin(π/256) ≈ 6.2830 against 2π ≈ 6.2832.
            const int n = 256; double h = (End - StartAngle) / n;
            for (int i = 0; i < n; i++) yield return new LineSeg(At(StartAngle + h * i), At(StartAngle + h * (i + 1)), StartAngle + h * i, StartAngle + h * (i + 1));
        }
        public override Point3d GetPointAtParameter(double value) => At(value);
        public override void TransformBy(Matrix3d m)
        {
            base.TransformBy(m);
            var minor = MinorAxis.TransformBy(m); Center = Center.TransformBy(m); MajorAxis = MajorAxis.TransformBy(m);
            Normal = MajorAxis.CrossProduct(minor).GetNormal();
        }
        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Center", Center.ToXml()); e.SetAttributeValue("MajorAxis", Point3d.Origin.Add(MajorAxis).ToXml());
            e.SetAttributeValue("RadiusRatio", D(RadiusRatio)); e.SetAttributeValue("StartAngle", D(StartAngle)); e.SetAttributeValue("EndAngle", D(EndAngle));
        }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            Center = Point3d.FromXml((string)e.Attribute("Center")); MajorAxis = Point3d.FromXml((string)e.Attribute("MajorAxis")).GetAsVector();
            RadiusRatio = (double)e.Attribute("RadiusRatio"); StartAngle = (double)e.Attribute("StartAngle"); EndAngle = (double)e.Attribute("EndAngle");
        }
    }

    internal static class PlaneAxes
    {
        internal static Vector3d XAxisOf(this Plane p) => p.XAxis;
    }
}
