/*
 * Measures plan-view (XY) relationships between AutoCAD curves and points, and collects
 * intersections between entities. Distances go through GetClosestPointToProjected, which finds the
 * curve point nearest when looking down the Z axis, then compare 2D forms so elevation differences
 * do not count. GetClosestHorizontalDistanceFromEnds builds on GetClosestDistanceHorizontalTo to
 * report which end of a second curve lies nearer.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using RenvaLia.Extensions.AutoCAD;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class CurveExtensions
    {
        public static double GetClosestHorizontalDistanceFromEnds(this Curve curve, Curve curveTest, out bool isStart)
        {
            var distStart = curve.GetClosestDistanceHorizontalTo(curveTest.StartPoint);
            var distEnd = curve.GetClosestDistanceHorizontalTo(curveTest.EndPoint);
            // On a tie the end point wins: distances 4 and 4 give isStart false and return 4.
            isStart = distStart < distEnd;
            return isStart ? distStart : distEnd;
        }

        public static double GetClosestDistanceHorizontalTo(this Curve curve, Point3d pt3d)
        {
            var ptOnCurve = curve.GetClosestPointToProjected(pt3d);
            return ptOnCurve.ToPoint2d().GetDistanceTo(pt3d.ToPoint2d());
        }

        public static Point3d GetClosestPointToProjected(this Curve curve, Point3d pt3d)
        {
            var plane = new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis);
            var planeNormal = plane.Normal;
            // Passing false keeps the search on the curve itself rather than on its extension.
            return curve.GetClosestPointTo(pt3d, planeNormal, false);
        }

        public static List<Point3d> GetIntersectionPoints(this Entity entity, Entity otherEnt)
        {
            var pts = new Point3dCollection();
            IntPtr intPtr = new IntPtr();

            var pln = new Plane();
            entity.IntersectWith(otherEnt, Intersect.OnBothOperands, pln, pts, intPtr, intPtr);
            return pts.Cast<Point3d>().ToList();
        }
    }
}
