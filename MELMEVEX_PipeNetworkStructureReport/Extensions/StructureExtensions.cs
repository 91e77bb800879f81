/*
 * Derives report values and plan outlines from a Civil 3D structure. GetPipes opens each connected
 * id for read and keeps those that are pipes. GetProperty computes position and outside sizes, and
 * falls back to reflection for other names. GetOutline draws a closed four-vertex rectangle:
 * inside or outside the walls for junctions, or from headwall size for inlet/outlets. Other part
 * types get their extents box.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkStructureReport.StructureReport;
using PipeNetworkStructureReport.Utilities;
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace PipeNetworkStructureReport.Extensions
{
    public static class StructureExtensions
    {
        /// <summary>
        /// GetObject is called on each connected id, so a transaction must be open when this runs.
        /// The list keeps connection index order.
        /// </summary>
        public static List<Pipe> GetPipes(this Structure structure)
        {
            var pipes = new List<Pipe>();
            for (var i = 0; i < structure.ConnectedPipesCount; i++)
            {
                if (!(structure.get_ConnectedPipe(i).GetObject(OpenMode.ForRead) is Pipe pipe))
                    continue;

                pipes.Add(pipe);
            }

            return pipes;
        }

        public static object GetProperty(this Structure structure, string propertyName)
        {
            switch (propertyName)
            {
                case "Easting":
                    return structure.Position.X;
                case "Northing":
                    return structure.Position.Y;
                // The wall thickness is added on both faces.
                case "OuterDiameterOrWidth":
                    return structure.InnerDiameterOrWidth + structure.WallThickness * 2;
                // Length gets the same two walls; for example, inner length 2.0 with wall 0.2
                // gives 2.4.
                case "OuterLength":
                    return structure.InnerLength + structure.WallThickness * 2;
            }

            // Any other name is read as a public property. Unknown names give null, and a throwing
            // getter is logged and gives null.
            try
            {
                var type = structure.GetType();
                var propInfo = type.GetProperty(propertyName);
                if (propInfo == null)
                    return null;

                return propInfo.GetValue(structure, null);
            }
            catch (Exception)
            {
                ReportWriter.WriteMessage("Unable to get property: " + propertyName);
            }

            return null;
        }

        public static Polyline GetOutline(this Structure structure, bool isInside)
        {
            switch (structure.PartType)
            {
                case PartType.StructJunction:
                {
                    // Walks the rectangle from Location. It goes half the width along Rotation to
                    // a side midpoint, then a quarter turn and half the length to the first
                    // corner. From there it runs full width, full length and full width, turning a
                    // quarter turn before each. Outside outlines add one wall per face. For
                    // example, at (0,0) with rotation 0, width 1, length 2 and wall 0.1 outside,
                    // the midpoint is (0.6,0) and the corners are (0.6,1.1), (-0.6,1.1),
                    // (-0.6,-1.1) and (0.6,-1.1).
                    var extraWall = isInside ? 0 : structure.WallThickness;
                    var angle = structure.Rotation;
                    var sideMidPoint = structure.Location.GetPolarPoint(structure.InnerDiameterOrWidth / 2 + extraWall, angle);
                    angle += Math.PI / 2;
                    var firstCorner = sideMidPoint.GetPolarPoint(structure.InnerLength / 2 + extraWall, angle);
                    angle += Math.PI / 2;
                    var secondCorner = firstCorner.GetPolarPoint(structure.InnerDiameterOrWidth + extraWall * 2, angle);
                    angle += Math.PI / 2;
                    var thirdCorner = secondCorner.GetPolarPoint(structure.InnerLength + extraWall * 2, angle);
                    angle += Math.PI / 2;
                    var fourthCorner = thirdCorner.GetPolarPoint(structure.InnerDiameterOrWidth + extraWall * 2, angle);

                    var polyline = new Polyline();
                    polyline.AddVertexAt(0, new Point2d(firstCorner.X, firstCorner.Y), 0, 0, 0);
                    polyline.AddVertexAt(1, new Point2d(secondCorner.X, secondCorner.Y), 0, 0, 0);
                    polyline.AddVertexAt(2, new Point2d(thirdCorner.X, thirdCorner.Y), 0, 0, 0);
                    polyline.AddVertexAt(3, new Point2d(fourthCorner.X, fourthCorner.Y), 0, 0, 0);
                    // Closed adds the fourth side, from the last corner back to the first.
                    polyline.Closed = true;
                    return polyline;
                }

                case PartType.StructInletOutlet:
                {
                    // Same walk as for junctions, sized by HeadwallBaseWidth and Length, with no
                    // wall allowance; isInside has no effect here.
                    var angle = structure.Rotation;
                    var sideMidPoint = structure.Location.GetPolarPoint(structure.HeadwallBaseWidth / 2, angle);
                    angle += Math.PI / 2;
                    var firstCorner = sideMidPoint.GetPolarPoint(structure.Length / 2, angle);
                    angle += Math.PI / 2;
                    var secondCorner = firstCorner.GetPolarPoint(structure.HeadwallBaseWidth, angle);
                    angle += Math.PI / 2;
                    var thirdCorner = secondCorner.GetPolarPoint(structure.Length, angle);
                    angle += Math.PI / 2;
                    var fourthCorner = thirdCorner.GetPolarPoint(structure.HeadwallBaseWidth, angle);

                    var polyline = new Polyline();
                    polyline.AddVertexAt(0, new Point2d(firstCorner.X, firstCorner.Y), 0, 0, 0);
                    polyline.AddVertexAt(1, new Point2d(secondCorner.X, secondCorner.Y), 0, 0, 0);
                    polyline.AddVertexAt(2, new Point2d(thirdCorner.X, thirdCorner.Y), 0, 0, 0);
                    polyline.AddVertexAt(3, new Point2d(fourthCorner.X, fourthCorner.Y), 0, 0, 0);
                    polyline.Closed = true;
                    return polyline;
                }
            }

            Utils.WriteMessage($"Unsupported structure part type '{structure.PartType}'. Using geometric extents.");

            // The fallback box is axis-aligned from GeometricExtents, so it ignores Rotation. Its
            // vertices go min/min, min/max, max/max, max/min.
            var outlinePolyline = new Polyline();
            outlinePolyline.AddVertexAt(0, new Point2d(structure.GeometricExtents.MinPoint.X, structure.GeometricExtents.MinPoint.Y), 0, 0, 0);
            outlinePolyline.AddVertexAt(1, new Point2d(structure.GeometricExtents.MinPoint.X, structure.GeometricExtents.MaxPoint.Y), 0, 0, 0);
            outlinePolyline.AddVertexAt(2, new Point2d(structure.GeometricExtents.MaxPoint.X, structure.GeometricExtents.MaxPoint.Y), 0, 0, 0);
            outlinePolyline.AddVertexAt(3, new Point2d(structure.GeometricExtents.MaxPoint.X, structure.GeometricExtents.MinPoint.Y), 0, 0, 0);

            outlinePolyline.Closed = true;
            return outlinePolyline;
        }
    }
}
