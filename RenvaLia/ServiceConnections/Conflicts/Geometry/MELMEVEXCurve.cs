/*
 * Base for stored 2D-entity curves. It either copies the values shared by all curves from an
 * AutoCAD Curve, or stands for a point sequence that GetCurve turns into a simple 3D polyline.
 * Subclasses replace GetCurve with their own shape.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXCurve : MELMEVEXEntity
    {
        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        public double EndParam { get; set; }

        public double StartParam { get; set; }

        public bool IsPeriodic { get; set; }

        public bool Closed { get; set; }

        public List<Point3d> Point3Ds { get; set; }

        public MELMEVEXCurve(Curve curve)
        {
            // Only the point-list constructor fills Point3Ds; this constructor leaves it empty.
            Point3Ds = new List<Point3d>();

            StartPoint = curve.StartPoint;
            EndPoint = curve.EndPoint;
            EndParam = curve.EndParam;
            StartParam = curve.StartParam;
            IsPeriodic = curve.IsPeriodic;
            Closed = curve.Closed;
        }

        public MELMEVEXCurve(List<Point3d> point3Ds)
        {
            Point3Ds = new List<Point3d>();

            // DefaultIfEmpty makes an empty list give the origin for both end points instead of
            // throwing.
            StartPoint = point3Ds.DefaultIfEmpty().FirstOrDefault();

            EndPoint = point3Ds.DefaultIfEmpty().LastOrDefault();

            EndParam = 0;

            StartParam = point3Ds.Count;

            IsPeriodic = false;

            Closed = false;

            Point3Ds.AddRange(point3Ds);
        }
        
        public override Curve GetCurve()
        {
            return new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(Point3Ds.ToArray()), false);
        }
    }
}
