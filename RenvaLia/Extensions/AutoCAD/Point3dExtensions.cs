/*
 * Point helpers that work in plan: they drop or replace Z, measure horizontal distance, offset by
 * polar coordinates, and compare X and Y within a tolerance.
 */
using System;
using SCSettings.Extensions;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class Point3dExtensions
    {
        #region Public Methods

        public static Autodesk.AutoCAD.Geometry.Point2d ToPoint2d(this Autodesk.AutoCAD.Geometry.Point3d point)
        {
            return new Autodesk.AutoCAD.Geometry.Point2d(point.X, point.Y);
        }

        public static bool IsCloseXY(this Autodesk.AutoCAD.Geometry.Point3d point3d,
            Autodesk.AutoCAD.Geometry.Point3d testPt, double tolerance)
        {
            return point3d.IsCloseXY(testPt, tolerance, out _);
        }

        /// <summary>
        /// The comparison is strict, so a tolerance of zero never matches; e.g. (0,0,5) and (3,4,0)
        /// are 5 apart in plan, which fails with tolerance 5.
        /// </summary>
        public static bool IsCloseXY(this Autodesk.AutoCAD.Geometry.Point3d point3d,
            Autodesk.AutoCAD.Geometry.Point3d testPt, double tolerance, out double distance)
        {
            // find distance between test point and end point
            distance = point3d.ToPoint2d().GetDistanceTo(testPt.ToPoint2d());

            // return true if the distance is less than the tolerance
            return distance < tolerance;
        }

        public static Autodesk.AutoCAD.Geometry.Point3d ToElev(this Autodesk.AutoCAD.Geometry.Point3d point,
            double elevation)
        {
            return new Autodesk.AutoCAD.Geometry.Point3d(point.X, point.Y, elevation);
        }

        public static double DistanceToHorizontal(this Autodesk.AutoCAD.Geometry.Point3d point,
            Autodesk.AutoCAD.Geometry.Point3d testPt)
        {
            return point.ToPoint2d().GetDistanceTo(testPt.ToPoint2d());
        }

        public static Autodesk.AutoCAD.Geometry.Point3d GetPolarPoint(this Autodesk.AutoCAD.Geometry.Point3d point3d,
            double distance, double angle)
        {
            // The angle is in radians from the X axis and Z is kept, e.g. distance 2 at PI/2 from
            // (1,1,0) gives (1,3,0).
            return new Autodesk.AutoCAD.Geometry.Point3d(point3d.X + distance * Math.Cos(angle),
                point3d.Y + distance * Math.Sin(angle),
                point3d.Z);
        }

        public static bool AreXYEqualOrClose(this Autodesk.AutoCAD.Geometry.Point3d pt1,
            Autodesk.AutoCAD.Geometry.Point3d pt2)
        {
            const double tol = 0.00001;
            // Each axis is compared separately against 0.00001 rather than by plan distance, and Z
            // is ignored.
            return pt1.X.IsClose(pt2.X, tol) && pt1.Y.IsClose(pt2.Y, tol);
        }

        #endregion
    }
}
