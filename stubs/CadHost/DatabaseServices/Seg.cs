// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): line and arc pieces behind curve parameters, lengths and intersections.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// One piece of a curve spanning curve parameters P0..P1 (linear in length for lines, in angle for arcs).
    internal abstract class Seg
    {
        public double P0, P1;
        public abstract double Length { get; }
        public abstract Point3d At(double param);
        public abstract Vector3d Derivative(double param);
        public abstract double ClosestParam(Point3d p, bool extend);
        public abstract IEnumerable<Point3d> ExtentPoints();
        public double DistAt(double param) => P1 == P0 ? 0 : Length * (param - P0) / (P1 - P0);
        public double ParamAtDist(double d) => Length == 0 ? P0 : P0 + (P1 - P0) * d / Length;
        internal abstract Seg Transformed(Matrix3d m);

        /// Intersections in the XY plane; the Z of a result is taken from segment a.
        public static IEnumerable<Point3d> Intersect(Seg a, bool extA, Seg b, bool extB)
        {
            var res = new List<(double x, double y)>();
            if (a is LineSeg la && b is LineSeg lb)
            {
                double dx1 = la.B.X - la.A.X, dy1 = la.B.Y - la.A.Y, dx2 = lb.B.X - lb.A.X, dy2 = lb.B.Y - lb.A.Y;
                double den = dx1 * dy2 - dy1 * dx2;
                if (Math.Abs(den) < 1e-14) yield break;
                double t = ((lb.A.X - la.A.X) * dy2 - (lb.A.Y - la.A.Y) * dx2) / den;
                res.Add((la.A.X + dx1 * t, la.A.Y + dy1 * t));
            }
            else if (a is LineSeg l1 && b is ArcSeg c1) res.AddRange(LineCircle(l1, c1));
            else if (a is ArcSeg c2 && b is LineSeg l2) res.AddRange(LineCircle(l2, c2));
            else if (a is ArcSeg ca && b is ArcSeg cb)
            {
                double dx = cb.C.X - ca.C.X, dy = cb.C.Y - ca.C.Y, d = Math.Sqrt(dx * dx + dy * dy);
                if (d < 1e-12 || d > ca.R + cb.R + 1e-9 || d < Math.Abs(ca.R - cb.R) - 1e-9) yield break;
                double m = (ca.R * ca.R - cb.R * cb.R + d * d) / (2 * d), h = Math.Sqrt(Math.Max(0, ca.R * ca.R - m * m));
                double mx = ca.C.X + dx * m / d, my = ca.C.Y + dy * m / d;
                res.Add((mx - dy * h / d, my + dx * h / d));
                if (h > 1e-12) res.Add((mx + dy * h / d, my - dx * h / d));
            }
            foreach (var (x, y) in res)
            {
                var q = new Point3d(x, y, 0);
                if (!a.OnXY(q, extA) || !b.OnXY(q, extB)) continue;
                var pa = a.At(a.ClosestParam(q, extA));
                yield return new Point3d(x, y, pa.Z);
            }
        }

        static IEnumerable<(double, double)> LineCircle(LineSeg l, ArcSeg c)
        {
            double dx = l.B.X - l.A.X, dy = l.B.Y - l.A.Y, fx = l.A.X - c.C.X, fy = l.A.Y - c.C.Y;
            double A = dx * dx + dy * dy, B = 2 * (fx * dx + fy * dy), C = fx * fx + fy * fy - c.R * c.R, disc = B * B - 4 * A * C;
            if (A < 1e-24 || disc < -1e-12) yield break;
            disc = Math.Sqrt(Math.Max(0, disc));
            var t1 = (-B - disc) / (2 * A); yield return (l.A.X + dx * t1, l.A.Y + dy * t1);
            if (disc > 1e-12) { var t2 = (-B + disc) / (2 * A); yield return (l.A.X + dx * t2, l.A.Y + dy * t2); }
        }

        /// Whether a point found on the XY carrier (line or circle) lies within the piece.
        internal abstract bool OnXY(Point3d q, bool extend);
    }

    internal sealed class LineSeg : Seg
    {
        public Point3d A, B;
        public LineSeg(Point3d a, Point3d b, double p0, double p1) { A = a; B = b; P0 = p0; P1 = p1; }
        public override double Length => A.DistanceTo(B);
        double T(double param) => P1 == P0 ? 0 : (param - P0) / (P1 - P0);
        public override Point3d At(double param) => A + (B - A) * T(param);
        public override Vector3d Derivative(double param) => P1 == P0 ? B - A : (B - A) / (P1 - P0);
        public override double ClosestParam(Point3d p, bool extend)
        {
            var d = B - A; var l2 = d.DotProduct(d);
            var t = l2 == 0 ? 0 : (p - A).DotProduct(d) / l2;
            if (!extend) t = Math.Max(0, Math.Min(1, t));
            return P0 + (P1 - P0) * t;
        }
        public override IEnumerable<Point3d> ExtentPoints() { yield return A; yield return B; }
        internal override Seg Transformed(Matrix3d m) => new LineSeg(A.TransformBy(m), B.TransformBy(m), P0, P1);
        internal override bool OnXY(Point3d q, bool extend)
        {
            if (extend) return true;
            double dx = B.X - A.X, dy = B.Y - A.Y, l2 = dx * dx + dy * dy;
            if (l2 == 0) return Math.Abs(q.X - A.X) < 1e-9 && Math.Abs(q.Y - A.Y) < 1e-9;
            var t = ((q.X - A.X) * dx + (q.Y - A.Y) * dy) / l2;
            return t >= -1e-9 && t <= 1 + 1e-9;
        }
    }

    /// Arc about C in the plane of N, from angle A0 to A1 (A1 > A0) measured from Ref counter-clockwise about N.
    internal sealed class ArcSeg : Seg
    {
        public Point3d C; public double R, A0, A1; public Vector3d N, Ref;
        public ArcSeg(Point3d c, double r, Vector3d n, Vector3d refv, double a0, double a1, double p0, double p1)
        { C = c; R = r; N = n.GetNormal(); Ref = refv.GetNormal(); A0 = a0; A1 = a1; P0 = p0; P1 = p1; }
        Vector3d Perp => N.CrossProduct(Ref);
        double Ang(double param) => P1 == P0 ? A0 : A0 + (A1 - A0) * (param - P0) / (P1 - P0);
        public override double Length => R * (A1 - A0);
        public override Point3d At(double param) { var a = Ang(param); return C + Ref * (R * Math.Cos(a)) + Perp * (R * Math.Sin(a)); }
        public override Vector3d Derivative(double param)
        {
            var a = Ang(param); var k = P1 == P0 ? 1 : (A1 - A0) / (P1 - P0);
            return (Ref * (-R * Math.Sin(a)) + Perp * (R * Math.Cos(a))) * k;
        }
        internal double AngleOf(Point3d p)
        {
            var v = p - C; var a = Math.Atan2(v.DotProduct(Perp), v.DotProduct(Ref));
            while (a < A0 - 1e-12) a += 2 * Math.PI;
            while (a > A0 + 2 * Math.PI) a -= 2 * Math.PI;
            return a;
        }
        double ParamOf(double a) => A1 == A0 ? P0 : P0 + (P1 - P0) * (a - A0) / (A1 - A0);
        public override double ClosestParam(Point3d p, bool extend)
        {
            var a = AngleOf(p);
            if (a <= A1 + 1e-12) return ParamOf(Math.Min(a, A1));
            if (extend) return ParamOf(a);
            return At(P0).DistanceTo(p) <= At(P1).DistanceTo(p) ? P0 : P1;
        }
        /// The ends and the points of the arc that lie furthest along each world axis.
        public override IEnumerable<Point3d> ExtentPoints()
        {
            yield return At(P0); yield return At(P1);
            foreach (var w in new[] { Vector3d.XAxis, -Vector3d.XAxis, Vector3d.YAxis, -Vector3d.YAxis, Vector3d.ZAxis, -Vector3d.ZAxis })
            {
                var v = w - N * w.DotProduct(N);
                if (v.Length < 1e-12) continue;
                var p = C + v.GetNormal() * R;
                if (AngleOf(p) <= A1 + 1e-12) yield return p;
            }
        }
        internal override Seg Transformed(Matrix3d m)
        {
            var c = C.TransformBy(m); var refv = Ref.TransformBy(m); var perp = Perp.TransformBy(m);
            var n = refv.CrossProduct(perp);
            return new ArcSeg(c, R * refv.Length, n, refv, A0, A1, P0, P1);
        }
        internal override bool OnXY(Point3d q, bool extend)
        {
            if (extend) return true;
            var qq = new Point3d(q.X, q.Y, C.Z + (Math.Abs(N.Z) > 1e-12 ? -((q.X - C.X) * N.X + (q.Y - C.Y) * N.Y) / N.Z : 0));
            var a = AngleOf(qq);
            return a <= A1 + 1e-9 || a >= A0 + 2 * Math.PI - 1e-9;
        }
    }
}
