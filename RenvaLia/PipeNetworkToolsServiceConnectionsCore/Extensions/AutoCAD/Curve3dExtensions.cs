/*
 * Turns AutoCAD geometry curves into the MELMEVEX curve wrappers and finds the nearest points
 * between two curves. ConvertToCurve goes through a database curve built from the geometry curve,
 * and GetMELMEVEXCurve3d copies the geometry curve itself. Both sample the curve into points when
 * no concrete wrapper fits. GetMELMEVEXCurve3d answers null for degenerate input or any failure,
 * so callers must check for null.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using RenvaLia.ServiceConnections.Conflicts.Geometry;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD
{
    /// <summary>
    /// Extension class for <see cref="Curve3d"/>.
    /// </summary>
    public static class Curve3dExtensions
    {
        /// <summary>
        /// Converts the <paramref name="ge"/> to a concrete <see cref="MELMEVEXCurve"/> instance.
        /// </summary>
        public static MELMEVEXCurve ConvertToCurve(this Curve3d ge)
        {
            // An external curve that wraps a native curve is swapped for that native curve, so the
            // type checks below see the real geometry and the fallback samples it.
            if (ge is ExternalCurve3d && (ge as ExternalCurve3d).IsNativeCurve)
            {
                ge = (ge as ExternalCurve3d).NativeCurve;
            }
            using (var dbCurve = Curve.CreateFromGeCurve(ge))
            {
                if (dbCurve == null)
                {
                    return null;
                }
                // A null result was handled above, so only types with no matching wrapper reach
                // the sampled fallback on the last line.
                if (dbCurve is Line)
                {
                    return new MELMEVEXLine(dbCurve as Line);
                }
                if (dbCurve is Polyline)
                {
                    return new MELMEVEXPolyline(dbCurve as Polyline);
                }
                if (dbCurve is Arc)
                {
                    return new MELMEVEXArc(dbCurve as Arc);
                }
                if (dbCurve is Circle)
                {
                    return new MELMEVEXCircle(dbCurve as Circle);
                }
                if (dbCurve is Ellipse)
                {
                    return new MELMEVEXEllipse(dbCurve as Ellipse);
                }
                return new MELMEVEXCurve(ApproximateAsPoint3d(ge));
            }
        }

        /// <summary>
        /// Samples by parameter from 0 to 1, giving segments + 1 points; for example, 50 segments
        /// give 51 points at 0, 0.02, …, 1.
        /// </summary>
        public static List<Point3d> ApproximateAsPoint3d(Curve3d curve3d, int segments = 50)
        {
            List<Point3d> list = new List<Point3d>();
            for (int i = 0; i <= segments; i++)
            {
                double num = (double)i / segments;
                Point3d point3d = curve3d.EvaluatePoint(num);
                list.Add(point3d);
            }
            return list;
        }

        public static void GetClosestPointTo(this Curve3d curve3d1, Curve3d curve3d2, out Point3d pointOn1, out Point3d pointOn2)
        {
            PointOnCurve3d[] array = curve3d1.GetClosestPointTo(curve3d2);
            // The results of the closest-point query are checked against curve3d1, so pointOn1 is
            // always the point on curve3d1 and pointOn2 the point on curve3d2, whatever order they
            // come back in.
            if (array[0].Curve == curve3d1)
            {
                pointOn1 = array[0].Point;
                pointOn2 = array[1].Point;
            }
            else
            {
                pointOn1 = array[1].Point;
                pointOn2 = array[0].Point;
            }
        }

        /// <summary>
        /// Converts a Cad <paramref name="src"/> to a concrete <see cref="MELMEVEXCurve3d"/> instance.
        /// </summary>
        public static MELMEVEXCurve3d GetMELMEVEXCurve3d(this Curve3d src, int approxSegments = 64)
        {
            if (src == null) return null;
            try
            {
                switch (src)
                {
                    case LineSegment3d ln:
                        // A zero-length segment has no direction, so no wrapper is made for it.
                        if (ln.StartPoint.IsEqualTo(ln.EndPoint)) return null;
                        using (var line = new LineSegment3d(ln.StartPoint, ln.EndPoint))
                            return new MELMEVEXLineSegment3d(line);

                    case CircularArc3d arc:
                        if (arc.StartPoint.IsEqualTo(arc.EndPoint)) return null;
                        // The point at the middle angle is used with the two end points to rebuild
                        // the arc through three points; if it matches an end, the arc is
                        // degenerate and null is returned.
                        double mid = (arc.StartAngle + arc.EndAngle) * 0.5;
                        Point3d pMid = arc.EvaluatePoint(mid);
                        if (arc.StartPoint.IsEqualTo(pMid) || pMid.IsEqualTo(arc.EndPoint))
                        {
                            return null;
                        }
                            
                        // Each temporary curve is disposed when its using block ends, which is
                        // after the wrapper's constructor has run.
                        using (var circularArc3d = new CircularArc3d(arc.StartPoint, pMid, arc.EndPoint))
                            return new MELMEVEXCircularArc3d(circularArc3d);

                    case EllipticalArc3d earc:
                        // An ellipse with a zero or negative radius is degenerate and gets no
                        // wrapper.
                        if (earc.MajorRadius <= 0.0 || earc.MinorRadius <= 0.0)
                        {
                            return null;
                        }
                            
                        using (var ellipticalArc3d = new EllipticalArc3d(earc.Center, earc.MajorAxis, earc.MinorAxis,
                                                     earc.MajorRadius, earc.MinorRadius, earc.StartAngle, earc.EndAngle))
                            return new MELMEVEXEllipticalArc3d(ellipticalArc3d);

                    case ExternalCurve3d ext:
                        if (ext.IsNativeCurve && ext.NativeCurve != null)
                            return GetMELMEVEXCurve3d(ext.NativeCurve, approxSegments);
                        // An external curve with no native curve falls through to sampling.
                        break;
                }

                // At least 2 segments are used; with the default of 64, there are 65 points at u =
                // 0, 1/64, …, 1.
                int seg = Math.Max(2, approxSegments);
                var pts = new Point3dCollection();

                double a0 = 0.0, a1 = 1.0;
                if (src is CircularArc3d ca) { a0 = ca.StartAngle; a1 = ca.EndAngle; }
                else if (src is EllipticalArc3d ea) { a0 = ea.StartAngle; a1 = ea.EndAngle; }

                for (int i = 0; i <= seg; i++)
                {
                    double u = a0 + (a1 - a0) * (i / (double)seg);
                    // If any point fails to evaluate, the whole conversion returns null, so there
                    // is never a partial polyline.
                    try { pts.Add(src.EvaluatePoint(u)); } catch { return null; }
                }

                using (var polyline = new PolylineCurve3d(pts))
                    return new MELMEVEXPolylineCurve3d(pts, polyline);
            }
            catch (Exception)
            {
                // Any other failure also gives null rather than an exception.
                return null;
            }
        }
    }
}
