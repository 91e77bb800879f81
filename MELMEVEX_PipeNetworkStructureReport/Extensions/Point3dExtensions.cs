/*
 * Small plan-geometry helpers for angles, 2D/3D point conversion and polar offsets in the XY
 * plane.
 */
using Autodesk.AutoCAD.Geometry;
using System;

namespace PipeNetworkStructureReport.Extensions
{
    static class Point3dExtensions
    {
        public static double AngleFromXAxis(this Point3d p1, Point3d p2)
        {
            // Z is ignored; Vector2d.Angle measures counterclockwise from the positive X axis, so
            // (0,0) to (0,5) gives π/2.
            return new Vector2d(p2.X - p1.X, p2.Y - p1.Y).Angle;
        }

        public static Point3d ToPoint3d(this Point2d pt)
        {
            return new Point3d(pt.X, pt.Y, 0);
        }

        public static Point2d ToPoint2d(this Point3d pt)
        {
            return new Point2d(pt.X, pt.Y);
        }

        /// <summary>
        /// Moves distance along angle in XY and keeps the original Z.
        /// </summary>
        public static Point3d GetPolarPoint(this Point3d point3d, double distance, double angle)
        {
            return new Point3d(point3d.X + distance * Math.Cos(angle), point3d.Y + distance * Math.Sin(angle), point3d.Z);
        }
    }
}
