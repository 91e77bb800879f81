/*
 * Derives report values and plan geometry from a Civil 3D pipe. Start and end points are treated
 * as centreline points. Elevations step down or up from there by half the inner height and, for
 * bottom and top, also by the wall thickness. Names not computed here fall back to reflection on
 * the pipe. The wall helpers return a two-vertex polyline parallel to the pipe, offset to one side
 * by half its outside width.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkStructureReport.StructureReport;
using PipeNetworkStructureReport.Utilities;
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace PipeNetworkStructureReport.Extensions
{
    public static class PipeExtensions
    {
        public static double GetInvertElevation(this Pipe pipe, bool isStart)
        {
            var halfHeight = pipe.GetHalfHeight();

            return isStart ? pipe.StartPoint.Z - halfHeight : pipe.EndPoint.Z - halfHeight;
        }

        private static double GetHalfHeight(this Pipe pipe)
        {
            // Circular pipes use half the inner diameter; every other shape uses half the inner
            // height, so width plays no part for box shapes.
            return pipe.CrossSectionalShape == SweptShapeType.Circular ? pipe.InnerDiameterOrWidth / 2 : pipe.InnerHeight / 2;
        }

        public static object GetProperty(this Pipe pipe, bool isStart, string propertyName)
        {
            switch (propertyName)
            {
                case "Easting":
                    return isStart ? pipe.StartPoint.X : pipe.EndPoint.X;
                case "Northing":
                    return isStart ? pipe.StartPoint.Y : pipe.EndPoint.Y;
                // Worked case: centreline Z 100, circular inner diameter 0.6 and wall 0.05 give
                // bottom 99.65, invert 99.7, crown 100.3 and top 100.35.
                case "BottomElevation":
                {
                    var halfHeight = pipe.GetHalfHeight();
                    return (isStart ? pipe.StartPoint.Z : pipe.EndPoint.Z) - halfHeight - pipe.WallThickness;
                }
                case "InvertElevation":
                {
                    var halfHeight = pipe.GetHalfHeight();
                    return (isStart ? pipe.StartPoint.Z : pipe.EndPoint.Z) - halfHeight;
                }
                case "CenterlineElevation":
                    return isStart ? pipe.StartPoint.Z : pipe.EndPoint.Z;
                case "CrownElevation":
                {
                    var halfHeight = pipe.GetHalfHeight();
                    return (isStart ? pipe.StartPoint.Z : pipe.EndPoint.Z) + halfHeight;
                }
                case "TopElevation":
                {
                    var halfHeight = pipe.GetHalfHeight();
                    return (isStart ? pipe.StartPoint.Z : pipe.EndPoint.Z) + halfHeight + pipe.WallThickness;
                }
            }

            // Any other name is looked up as a public property. Unknown names give null, and a
            // throwing getter is logged and gives null.
            try
            {
                var type = pipe.GetType();
                var propInfo = type.GetProperty(propertyName);
                
                if (propInfo == null)
                    return null;

                return propInfo.GetValue(pipe, null);
            }
            catch (Exception)
            {
                ReportWriter.WriteMessage("Unable to get property: " + propertyName);
            }

            return null;
        }

        public static Polyline GetOutsideWallPolylineFromStart(this Pipe pipe, bool isLeft)
        {
            // Outside half width is half the inner diameter or width plus one wall, so 0.6 and
            // 0.05 give 0.35. Inner height is not used here.
            var halfWidth = pipe.InnerDiameterOrWidth / 2 + pipe.WallThickness;

            return CreateWallPolyline(pipe.StartPoint, pipe.EndPoint, halfWidth, pipe.Length2D, isLeft);
        }

        public static Polyline GetOutsideWallPolylineFromEnd(this Pipe pipe, bool isLeft)
        {
            var halfWidth = pipe.InnerDiameterOrWidth / 2 + pipe.WallThickness;

            return CreateWallPolyline(pipe.EndPoint, pipe.StartPoint, halfWidth, pipe.Length2D, isLeft);
        }

        /// <summary>
        /// Offsets startPt sideways by halfWidth, 90 degrees left or right of the angle from
        /// Utility.AngleFromXAxis, then runs length along that angle. With angle 0, start (0,0),
        /// halfWidth 0.35, length 10 and isLeft, the vertices are (0,0.35) and (10,0.35). Z is
        /// dropped.
        /// </summary>
        private static Polyline CreateWallPolyline(Point3d startPt, Point3d endPt, double halfWidth, double length, bool isLeft)
        {
            var topLeftPoly = new Polyline();
            var ang = Utility.AngleFromXAxis(startPt, endPt);
            var angLeft = ang + (isLeft ? Math.PI / 2 : -Math.PI / 2);
            var topPoint = startPt.GetPolarPoint(halfWidth, angLeft);
            topLeftPoly.AddVertexAt(topLeftPoly.NumberOfVertices, topPoint.ToPoint2d(), 0, 0, 0);
            var topLeftPt2 = topPoint.GetPolarPoint(length, ang);
            topLeftPoly.AddVertexAt(topLeftPoly.NumberOfVertices, topLeftPt2.ToPoint2d(), 0, 0, 0);
            return topLeftPoly;
        }           
    }
}
