/*
 * Queries elevations on a Civil 3D TIN surface, with fallbacks when the direct lookup throws. A
 * point elevation comes from FindElevationAtXY, or, for points off the surface, from the nearest
 * point on the surface's plan border. Profiles along a polyline use SampleElevations and turn each
 * sample into a station by projecting it back onto the path, falling back to ten evenly spaced
 * point lookups.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Civil;
using RenvaLia.Extensions.AutoCAD;

namespace RenvaLia.Extensions.Civil3D
{
    public static class TinSurfaceExtensions
    {
        public static double GetSurfaceElevationAtPoint(this TinSurface surface, Point3d point)
        {
            try
            {
                return surface.FindElevationAtXY(point.X, point.Y);
            }
            catch (Exception)
            {
                return surface.TryGetClosestPt(point);
            }
        }

        static double TryGetClosestPt(this TinSurface surf, Point3d pt)
        {
            try
            {
                Point3d ptClosest = new Point3d();
                double distanceMax = double.MaxValue;
                // ExtractBorder adds border curves to the drawing, which is why each one is opened
                // for write and erased after measuring.
                IEnumerable<ObjectId> ids = surf.ExtractBorder(SurfaceExtractionSettingsType.Plan).OfType<ObjectId>();
                foreach (ObjectId id in ids)
                {
                    Curve crvTemp = id.GetObject(OpenMode.ForWrite) as Curve; 
                    Point3d ptOnCurve = crvTemp.GetClosestPointToProjected(pt);
                    double distance = pt.ToPoint2d().GetDistanceTo(ptOnCurve.ToPoint2d());

                    if (distance < distanceMax)
                    {
                        ptClosest = ptOnCurve;
                        distanceMax = distance;
                    }
                    crvTemp.Erase();
                }
                // If no border curve was found, ptClosest stays at the origin and the lookup runs
                // there; any exception returns 0.
                return surf.FindElevationAtXY(ptClosest.X, ptClosest.Y);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static List<(Point3d loc, double station)> GetSurfaceDataAlongPolyline(this TinSurface surface, ObjectId polylinePathObjId)
        {
            var pointsAndStations = new List<(Point3d point, double station)>();
            var path = polylinePathObjId.GetObject(OpenMode.ForRead) as Polyline;
            try
            {
                Point3dCollection pntsElev = surface.SampleElevations(polylinePathObjId);
                foreach (Point3d pnt in pntsElev)
                {
                    Point3d ptOnCurve = path.GetClosestPointToProjected(pnt); 
                    // The station is the distance along the path to the sample's plan-view
                    // projection.
                    pointsAndStations.Add((pnt, path.GetDistAtPoint(ptOnCurve)));
                }
            }
            catch (Exception) 
            {
                //fallback to using GetSurfaceElevationAtPoint
                for (int i = 0; i < 10; i++)
                {
                    // Stations run from 0 to 0.9 of the length: a 250-unit path gives 0, 25, ...,
                    // 225.
                    double atDist = (i / 10.0) * path.Length; 
                    Point3d ptOnPath = path.GetPointAtDist(atDist);
                    pointsAndStations.Add((new Point3d(ptOnPath.X, ptOnPath.Y, GetSurfaceElevationAtPoint(surface, ptOnPath)), atDist)); 
                }

            }
            return pointsAndStations;
        }
    }
}
