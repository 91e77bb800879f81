/*
 * Polyline geometry helpers: cutting out the stretch between two points, extending an end to
 * another polyline or by a length, finding the nearest points of two polylines, splitting into
 * Line and Arc curves, and building a sloped 3D polyline. GetPartialPolyline and ToPolyline3d
 * return new entities that are not in the database, while the extend methods change the polyline
 * passed in. The segment-by-segment methods handle only Line and Arc segments and skip the other
 * types.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ObroTia.Alias;
using RenvaLia.Utilities;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class PolylineExtensions
    {
        #region Public Methods

        public static Polyline GetPartialPolyline(this Polyline poly, Point3d startPt, Point3d endPt)
        {
            if (poly.Length == 0)
                return null;

            const double tol = 0.00005;

            // When the two points are the polyline's own ends, in either order within tol in plan,
            // a copy of the whole polyline is returned, turned round if needed so it starts at
            // startPt; this copy is not recoloured.
            if ((poly.StartPoint.IsCloseXY(startPt, tol) && poly.EndPoint.IsCloseXY(endPt, tol)) ||
                (poly.StartPoint.IsCloseXY(endPt, tol) && poly.EndPoint.IsCloseXY(startPt, tol)))
            {
                var reversedPoly = poly.Clone() as Polyline;
                if (reversedPoly.StartPoint.IsCloseXY(endPt, tol))
                {
                    Utils.WriteDebugMessage("Reversed Part", nameof(GetPartialPolyline));
                    reversedPoly.ReverseCurve();
                }

                return reversedPoly;
            }

            // Each point becomes a parameter on the polyline; reverse records whether startPt lies
            // further along than endPt, and sorting puts the pair in ascending order for the
            // split.
            var pts = new List<double>
            {
                poly.GetParameterAtPoint(poly.GetClosestPointToProjected(startPt)),
                poly.GetParameterAtPoint(poly.GetClosestPointToProjected(endPt))
            };

            var reverse = pts[0] > pts[1];
            pts.Sort();

            var pars = new DoubleCollection();
            foreach (var d in pts)
            {
                pars.Add(d);
            }

            // With both parameters inside the polyline the split gives up to three pieces, and the
            // wanted one runs between them. E.g. startPt at parameter 2.5 and endPt at 1.0 give
            // reverse true and the piece from 1.0 to 2.5, which is then reversed so it begins at
            // startPt.
            var partialCurves = poly.GetSplitCurves(pars);

            Polyline partialPoly = null;
            var newPt1 = poly.GetPointAtParameter(pars[0]);
            var newPt2 = poly.GetPointAtParameter(pars[1]);
            var found = false;
            // The first piece whose ends match the two split points, in either order, is kept;
            // every other piece is disposed because none of them is returned.
            foreach (Curve curve in partialCurves)
            {
                if (found)
                {
                    curve.Dispose();
                    continue;
                }

                if (!((curve.StartPoint.IsCloseXY(newPt1, tol) && curve.EndPoint.IsCloseXY(newPt2, tol)) ||
                      (curve.StartPoint.IsCloseXY(newPt2, tol) && curve.EndPoint.IsCloseXY(newPt1, tol))))
                {
                    curve.Dispose();
                    continue;
                }

                found = true;
                partialPoly = curve as Polyline;
                // When startPt lies further along than endPt the piece runs the opposite way and is
                // turned round.
                if (reverse)
                {
                    partialPoly.ReverseCurve();
                }
            }

            if (partialPoly == null)
            {
                Utils.WriteDebugMessage("No Partial Polyline Part Found", nameof(GetPartialPolyline));
            }
            else
            {
                // is not null, change color
                partialPoly.ColorIndex = 2;
            }

            // The returned polyline is outside the database, so the caller must add it or dispose
            // it.
            return partialPoly;
        }

        /// <summary>
        /// Extends one end of polylineToExtend to the intersection with polylineToExtendTo that
        /// lies nearest that end in plan. The end is chosen by the flag from
        /// GetClosestHorizontalDistanceFromEnds and passed back in extendedStart. Returns false
        /// only when no intersection exists; if the extension throws, a message is written and true
        /// is still returned.
        /// </summary>
        public static bool TryExtendPolyline(this Polyline polylineToExtend, Polyline polylineToExtendTo, out bool extendedStart)
        {
            var pts = new Point3dCollection();
            var thisPlane = new Plane();
            var gsMarker = IntPtr.Zero;
            // ExtendThis allows an intersection on the prolongation of polylineToExtend while
            // keeping it on polylineToExtendTo itself.
            polylineToExtend.IntersectWith(polylineToExtendTo, Intersect.ExtendThis, thisPlane, pts, gsMarker, gsMarker);

            if (pts.Count == 0)
            {
                extendedStart = true;
                return false;
            }

            var closestDistance = double.MaxValue;
            Point3d closestPt = new Point3d();

            polylineToExtendTo.GetClosestHorizontalDistanceFromEnds(polylineToExtend, out bool extendHorizontalDistance);
            extendedStart = extendHorizontalDistance;

            foreach (Point3d pt in pts)
            {
                var dist = pt.DistanceToHorizontal(
                    extendedStart ? polylineToExtend.StartPoint : polylineToExtend.EndPoint);
                if (!(dist < closestDistance)) continue;
                closestDistance = dist;
                closestPt = pt;
            }

            try
            {
                // This is Curve.Extend with a point, which moves the chosen end to closestPt, not
                // the distance overload below.
                polylineToExtend.Extend(extendedStart, closestPt);
            }
            catch (Exception ex)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageErrorExtendingPolyline + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Lengthens the polyline by distance beyond one end, following its last segment. The start
        /// is extended by reversing, extending the end and reversing back in the finally block, so
        /// the direction is restored even when an error is caught and only logged.
        /// </summary>
        public static void Extend(this Polyline poly, bool isExtendStart, double distance)
        {
            try
            {
                //flip the polyline if needed
                if (isExtendStart)
                    poly.ReverseCurve();
                // For an open polyline with n vertices the final segment has index n - 2.
                var lastSegment = poly.NumberOfVertices - 2;

                var segType = poly.GetSegmentType(lastSegment);
                switch (segType)
                {
                    case SegmentType.Line:
                    {
                        var lineToExtend = poly.GetLineSegmentAt(lastSegment);
                        using (var line =
                               new Line(lineToExtend.StartPoint, lineToExtend.EndPoint))
                        {
                            // A straight segment is prolonged along its own angle, e.g. a last
                            // segment from (0,0) to (10,0) with distance 5 moves the end to
                            // (15,0).
                            var retrievedPoint = line.EndPoint.GetPolarPoint(distance, line.Angle);

                            poly.Extend(false, retrievedPoint);
                        }
                    }
                        break;
                    case SegmentType.Arc:
                    {
                        var arcToExtend = poly.GetArcSegment2dAt(lastSegment);
                        // Arc length divided by radius gives the swept angle, negative for
                        // clockwise, e.g. radius 10 and distance 5 give 0.5 radians; rotating the
                        // 2D arc about its centre by that angle carries its end point that far
                        // along the circle.
                        var arcAngle = distance / arcToExtend.Radius * (arcToExtend.IsClockWise ? -1 : 1);
                        arcToExtend.RotateBy(arcAngle, arcToExtend.Center);
                        poly.Extend(false, arcToExtend.EndPoint.ToPoint3d(poly.Elevation));
                    }
                        break;
                    // Three-point arc, coincident and point segments leave the polyline unchanged.
                    case SegmentType.Arc3Points:
                        break;
                    case SegmentType.Coincident:
                        break;
                    case SegmentType.Point:
                        break;
                }
            }
            catch (Exception e)
            {
                Utils.WriteDebugMessage(e, "", nameof(Extend));
            }
            finally
            {
                if (isExtendStart)
                    poly.ReverseCurve();
            }
        }

        /// <summary>
        /// Compares every Line or Arc segment of one polyline with every segment of the other and
        /// keeps the nearest pair, at a cost that grows with the product of the segment counts.
        /// Distance is measured in 3D but the points are returned in plan, and on a tie the first
        /// pair wins. A null polyline or one with no usable segments leaves distance at
        /// double.MaxValue and both points at the origin.
        /// </summary>
        public static (double distance, Point2d pt1, Point2d pt2) GetClosestPoints(this Polyline poly1, Polyline poly2)
        {
            var closestPair = (distance: double.MaxValue, pt1: Point2d.Origin, pt2: Point2d.Origin);
            if (poly1 == null || poly2 == null)
                return closestPair;
            var poly1Curves = poly1.GetCurve3dSegments();
            var poly2Curves = poly2.GetCurve3dSegments();
            foreach (var curve1 in poly1Curves)
            {
                foreach (var curve2 in poly2Curves)
                {
                    var points = curve1.GetClosestPointTo(curve2);
                    var distance = points[0].Point.DistanceTo(points[1].Point);
                    if (!(distance < closestPair.distance))
                        continue;
                    closestPair.distance = distance;
                    closestPair.pt1 = points[0].Point.ToPoint2d();
                    closestPair.pt2 = points[1].Point.ToPoint2d();
                }
            }

            return closestPair;
        }

        public static List<Curve3d> GetCurve3dSegments(this Polyline poly)
        {
            var curves = new List<Curve3d>();
            // Segment indices follow vertex indices; only Line and Arc segments are added, so the
            // list can be shorter than the vertex count.
            for (var i = 0; i < poly.NumberOfVertices; i++)
            {
                switch (poly.GetSegmentType(i))
                {
                    case SegmentType.Line:
                        curves.Add(poly.GetLineSegmentAt(i));
                        break;
                    case SegmentType.Arc:
                        curves.Add(poly.GetArcSegmentAt(i));
                        break;
                    case SegmentType.Arc3Points:
                        break;
                    case SegmentType.Coincident:
                        break;
                    case SegmentType.Point:
                        break;
                }
            }

            return curves;
        }

        /// <summary>
        /// True when the Closed flag is set or when the ends meet within 0.00001 on X and Y,
        /// whatever their Z.
        /// </summary>
        public static bool IsClosed(this Polyline poly)
        {
            // can set by closing or by geometry
            if (poly.Closed)
                return true;

            // if the start/end are the same, it is closed
            return poly.StartPoint.AreXYEqualOrClose(poly.EndPoint);
        }

        /// <summary>
        ///     Explodes a polyline into a 3d polyline (currently this is the only way to GetPointAtDist with an elevation...the
        ///     method we built wasn't working)
        /// </summary>
        /// <param name="poly"></param>
        /// <param name="startElev"></param>
        /// <param name="slope"></param>
        /// <returns></returns>
        public static Polyline3d ToPolyline3d(this Polyline poly, double startElev, double slope)
        {
            var points = new Point3dCollection
            {
                poly.StartPoint.ToElev(startElev)
            };

            var travelDist = 0.0; // keep track of how far we are through the polyline
            for (var vertex = 0; vertex < poly.NumberOfVertices; vertex++)
            {
                switch (poly.GetSegmentType(vertex))
                {
                    case SegmentType.Line:
                        // add the end of the line - we already have the start
                        var line = poly.GetLineSegmentAt(vertex);
                        travelDist += line.Length;
                        points.Add(line.EndPoint.ToElev(startElev + travelDist * slope));
                        break;
                    case SegmentType.Arc:
                        var arc = poly.GetArcSegmentAt(vertex);
                        var length = arc.GetLength(arc.GetParameterOf(arc.StartPoint), arc.GetParameterOf(arc.EndPoint),
                            .001);
                        // An arc is sampled at ten equal steps of its length, each point taken
                        // from the polyline at the running distance, so the curve becomes ten
                        // chords.
                        var incLength = length / 10;
                        for (var i = 1; i <= 10; i++)
                        {
                            var locDist = travelDist + i * incLength;
                            var pt = poly.GetPointAtDist(locDist);
                            points.Add(pt.ToElev(startElev + locDist * slope));
                        }

                        travelDist += length;
                        break;
                    // Other segment types add no point and do not advance travelDist.
                    case SegmentType.Arc3Points:
                        break;
                    case SegmentType.Coincident:
                        break;
                    case SegmentType.Point:
                        break;
                }
            }

            // The points are joined into a simple, open 3D polyline that is not in the database.
            return new Polyline3d(Poly3dType.SimplePoly, points, false);
        }

        #endregion Public Methods
    }
}
