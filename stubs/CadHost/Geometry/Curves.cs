// Stand-in for the CAD host's geometry API (Autodesk.AutoCAD.Geometry): 2d/3d curve classes with their evaluation math.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract class Entity3d : RXObject
    {
    }

    public class Interval : RXObject
    {
        internal Interval(double lower, double upper) { LowerBound = lower; UpperBound = upper; }
        public double LowerBound { get; }
        public double UpperBound { get; }
        public double Length => UpperBound - LowerBound;
    }

    public class PointOnCurve3d : RXObject
    {
        internal PointOnCurve3d(Curve3d curve, double param) { Curve = curve; Parameter = param; }
        public Curve3d Curve { get; }
        internal double Parameter { get; }
        public Point3d Point => Curve.EvaluatePoint(Parameter);
    }

    /// Parametric curve; the base class works numerically from EvaluatePoint, subclasses override with exact forms.
    public abstract class Curve3d : Entity3d
    {
        internal abstract double StartParam { get; }
        internal abstract double EndParam { get; }
        public abstract Point3d EvaluatePoint(double param);
        public virtual Point3d StartPoint => EvaluatePoint(StartParam);
        public virtual Point3d EndPoint => EvaluatePoint(EndParam);
        public virtual bool HasStartPoint => true;
        public virtual bool HasEndPoint => true;

        public virtual double GetParameterOf(Point3d point) => ClosestParam(point);

        /// The pair of closest points, the first on this curve and the second on the other.
        public PointOnCurve3d[] GetClosestPointTo(Curve3d curve)
        {
            // This stub finds the pair numerically. Each of 65 evenly spaced parameters on this
            // curve is projected onto the other curve, and the nearest pair is kept. Then 20
            // rounds of alternating projection refine that pair. The result is approximate and can
            // settle on a local rather than the global minimum, unlike the host, which computes
            // the closest points.
            double t = StartParam, u = curve.ClosestParam(EvaluatePoint(t)), best = double.MaxValue;
            const int n = 64;
            for (int i = 0; i <= n; i++)
            {
                var ti = StartParam + (EndParam - StartParam) * i / n; var ui = curve.ClosestParam(EvaluatePoint(ti));
                var d = EvaluatePoint(ti).DistanceTo(curve.EvaluatePoint(ui));
                if (d < best) { best = d; t = ti; u = ui; }
            }
            for (int k = 0; k < 20; k++) { t = ClosestParam(curve.EvaluatePoint(u)); u = curve.ClosestParam(EvaluatePoint(t)); }
            return new[] { new PointOnCurve3d(this, t), new PointOnCurve3d(curve, u) };
        }
        public double GetLength(double fromParam, double toParam, double tolerance)
        {
            // The tolerance argument is ignored. The length is always the sum of 256 chords at
            // equal parameter steps, which comes out short on curved parts, whereas the host
            // measures to the given tolerance. Math.Abs makes a reversed range give the same
            // positive length.
            const int n = 256;
            double len = 0, h = (toParam - fromParam) / n;
            var prev = EvaluatePoint(fromParam);
            for (int i = 1; i <= n; i++) { var p = EvaluatePoint(fromParam + h * i); len += prev.DistanceTo(p); prev = p; }
            return Math.Abs(len);
        }

        internal virtual double ClosestParam(Point3d point)
        {
            const int n = 128;
            double a = StartParam, b = EndParam, h = (b - a) / n, best = a, bestD = double.MaxValue;
            for (int i = 0; i <= n; i++)
            {
                var t = a + h * i; var d = EvaluatePoint(t).DistanceTo(point);
                if (d < bestD) { bestD = d; best = t; }
            }
            double lo = Math.Max(a, best - h), hi = Math.Min(b, best + h);
            for (int i = 0; i < 60; i++)
            {
                double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (EvaluatePoint(m1).DistanceTo(point) < EvaluatePoint(m2).DistanceTo(point)) hi = m2; else lo = m1;
            }
            return (lo + hi) / 2;
        }
    }

    public abstract class LinearEntity3d : Curve3d
    {
    }

    public class LineSegment3d : LinearEntity3d
    {
        readonly Point3d start, end;
        public LineSegment3d(Point3d start, Point3d end) { this.start = start; this.end = end; }
        internal override double StartParam => 0;
        internal override double EndParam => 1;
        public override Point3d StartPoint => start;
        public override Point3d EndPoint => end;
        public override Point3d EvaluatePoint(double t) => start + (end - start) * t;
        public double Length => start.DistanceTo(end);
        public Point3d MidPoint => EvaluatePoint(0.5);
        internal override double ClosestParam(Point3d p)
        {
            var d = end - start; var l2 = d.DotProduct(d);
            return l2 == 0 ? 0 : Math.Max(0, Math.Min(1, (p - start).DotProduct(d) / l2));
        }
    }

    public class CircularArc3d : Curve3d
    {
        public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal.GetNormal(); Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
            var r = referenceVector - Normal * referenceVector.DotProduct(Normal);
            ReferenceVector = r.Length == 0 ? Normal.GetPerpendicularVector() : r.GetNormal();
        }

        /// Arc through three points, from the first to the third.
        public CircularArc3d(Point3d p1, Point3d p2, Point3d p3)
        {
            Vector3d a = p1 - p3, b = p2 - p3, axb = a.CrossProduct(b);
            var n2 = axb.DotProduct(axb);
            if (n2 < 1e-24) throw new Runtime.Exception(ErrorStatus.InvalidInput, "collinear arc points");
            var c = ((b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(axb)) / (2 * n2);
            Center = p3 + c;
            Normal = axb.GetNormal();
            Radius = Center.DistanceTo(p1);
            ReferenceVector = (p1 - Center).GetNormal();
            StartAngle = 0;
            EndAngle = AngleOf(p3);
        }

        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        internal override double StartParam => StartAngle;
        internal override double EndParam => EndAngle;
        public override Point3d EvaluatePoint(double a) => Center + ReferenceVector * (Radius * Math.Cos(a)) + Normal.CrossProduct(ReferenceVector) * (Radius * Math.Sin(a));

        internal double AngleOf(Point3d p)
        {
            var v = p - Center;
            var a = Math.Atan2(v.DotProduct(Normal.CrossProduct(ReferenceVector)), v.DotProduct(ReferenceVector));
            return a < 0 ? a + 2 * Math.PI : a;
        }

        internal override double ClosestParam(Point3d p)
        {
            var a = AngleOf(p);
            while (a < StartAngle) a += 2 * Math.PI;
            if (a <= EndAngle) return a;
            return EvaluatePoint(StartAngle).DistanceTo(p) <= EvaluatePoint(EndAngle).DistanceTo(p) ? StartAngle : EndAngle;
        }
    }

    public class EllipticalArc3d : Curve3d
    {
        public EllipticalArc3d(Point3d center, Vector3d majorAxis, Vector3d minorAxis, double majorRadius, double minorRadius, double startAngle, double endAngle)
        {
            Center = center; MajorAxis = majorAxis.GetNormal(); MinorAxis = minorAxis.GetNormal();
            MajorRadius = majorRadius; MinorRadius = minorRadius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; }
        public Vector3d Normal => MajorAxis.CrossProduct(MinorAxis).GetNormal();
        public Vector3d MajorAxis { get; }
        public Vector3d MinorAxis { get; }
        public double MajorRadius { get; }
        public double MinorRadius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        internal override double StartParam => StartAngle;
        internal override double EndParam => EndAngle;
        public override Point3d EvaluatePoint(double t) => Center + MajorAxis * (MajorRadius * Math.Cos(t)) + MinorAxis * (MinorRadius * Math.Sin(t));
    }

    /// Piecewise curve through points; parameter i is the i-th point.
    public class SplineEntity3d : Curve3d
    {
        internal readonly List<Point3d> Points;
        internal SplineEntity3d(IEnumerable<Point3d> points) { Points = points.ToList(); }
        public double StartParameter => 0;
        public double EndParameter => Points.Count - 1;
        public int NumberOfControlPoints => Points.Count;
        public int NumberOfKnots => Points.Count + 2;
        /// <summary>
        /// In this stub the degree is fixed at 1, so the curve is the polyline through Points, and
        /// t = 1.5 gives the midpoint of Points[1] and Points[2]; the host's spline is a NURBS
        /// whose degree comes from its data.
        /// </summary>
        public int Degree => 1;
        public int Order => Degree + 1;
        public bool IsRational => false;
        internal override double StartParam => 0;
        internal override double EndParam => Math.Max(0, Points.Count - 1);
        public override Point3d EvaluatePoint(double t)
        {
            if (Points.Count == 1) return Points[0];
            int i = Math.Max(0, Math.Min(Points.Count - 2, (int)Math.Floor(t)));
            return Points[i] + (Points[i + 1] - Points[i]) * (t - i);
        }
    }

    public class PolylineCurve3d : SplineEntity3d
    {
        public PolylineCurve3d(Point3dCollection points) : base(points) { }
        public int NumberOfFitPoints => Points.Count;
    }

    /// A curve held by another geometry kernel object (e.g. a solid's edge); here always native.
    public class ExternalCurve3d : Curve3d
    {
        internal ExternalCurve3d(Curve3d native) { NativeCurve = native; }
        public Curve3d NativeCurve { get; }
        public bool IsNativeCurve => NativeCurve != null;
        internal override double StartParam => NativeCurve.StartParam;
        internal override double EndParam => NativeCurve.EndParam;
        public override Point3d EvaluatePoint(double t) => NativeCurve.EvaluatePoint(t);
    }

    public abstract class Entity2d : RXObject
    {
        public abstract Entity2d RotateBy(double angle, Point2d center);
        internal static Point2d Rotate(Point2d p, double a, Point2d c)
        {
            double dx = p.X - c.X, dy = p.Y - c.Y, cs = Math.Cos(a), sn = Math.Sin(a);
            return new Point2d(c.X + dx * cs - dy * sn, c.Y + dx * sn + dy * cs);
        }
    }

    public abstract class Curve2d : Entity2d
    {
        internal virtual double StartParam => 0;
        internal abstract double EndParam { get; }
        public Interval GetInterval() => new Interval(Math.Min(StartParam, EndParam), Math.Max(StartParam, EndParam));
        public abstract Point2d EvaluatePoint(double param);
        public Point2d EndPoint => EvaluatePoint(EndParam);
    }

    public class LineSegment2d : Curve2d
    {
        Point2d start, end;
        public LineSegment2d(Point2d start, Point2d end) { this.start = start; this.end = end; }
        internal override double EndParam => 1;
        public override Point2d EvaluatePoint(double t) => new Point2d(start.X + (end.X - start.X) * t, start.Y + (end.Y - start.Y) * t);
        public override Entity2d RotateBy(double a, Point2d c) { start = Rotate(start, a, c); end = Rotate(end, a, c); return this; }
    }

    /// Circular arc in the plane; the parameter is the polar angle about the centre (counter-clockwise).
    public class CircularArc2d : Curve2d
    {
        double startAngle, endAngle;
        /// Arc from p1 through p2 to p3.
        public CircularArc2d(Point2d p1, Point2d p2, Point2d p3)
        {
            var a = new CircularArc3d(new Point3d(p1.X, p1.Y, 0), new Point3d(p2.X, p2.Y, 0), new Point3d(p3.X, p3.Y, 0));
            Center = new Point2d(a.Center.X, a.Center.Y);
            Radius = a.Radius;
            IsClockWise = a.Normal.Z < 0;
            startAngle = Math.Atan2(p1.Y - Center.Y, p1.X - Center.X);
            var sweep = a.EndAngle * (IsClockWise ? -1 : 1);
            endAngle = startAngle + sweep;
        }
        public Point2d Center { get; private set; }
        public double Radius { get; }
        public bool IsClockWise { get; }
        internal override double StartParam => startAngle;
        internal override double EndParam => endAngle;
        public override Point2d EvaluatePoint(double t) => new Point2d(Center.X + Radius * Math.Cos(t), Center.Y + Radius * Math.Sin(t));
        public override Entity2d RotateBy(double a, Point2d c) { Center = Rotate(Center, a, c); startAngle += a; endAngle += a; return this; }
    }
}
