/*
 * Approximates a cylinder's side with eight straight lines that run along its axis from the origin
 * for the full height. Each line is paired as a geometry segment wrapper and a database line
 * wrapper. SurfaceExtensions.TryGetEdges calls this when a face's surface is a Cylinder.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;

using MELMEVEXCurve = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCurve;
using MELMEVEXCurve3d = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCurve3d;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD.Solid3ds
{
    public static class CylinderExtensions
    {
        public static List<(MELMEVEXCurve3d melmevexCurve3d, MELMEVEXCurve melmevexDbCurve)> GetEdges(this Cylinder cylinder)
        {
            var lines = new List<(MELMEVEXCurve3d melmevexCurve3d, MELMEVEXCurve melmevexDbCurve)>();

            var baseCenter = cylinder.Origin;
            var axis = cylinder.AxisOfSymmetry.GetNormal();
            var radius = cylinder.Radius;
            // Axis, perp and perp2 are mutually perpendicular unit vectors, so each dir below has
            // unit length and every start point lies exactly one radius from the origin.
            var perp = axis.GetPerpendicularVector().GetNormal();
            var perp2 = axis.CrossProduct(perp).GetNormal();
            var height = cylinder.Height.Length;

            for (var i = 0; i < 8; i++)
            {
                var angle = Math.PI / 4 * i;
                var dir = perp * Math.Cos(angle) + perp2 * Math.Sin(angle);
                var start = baseCenter + dir * radius;
                var end = start + axis * height;

                using (var lineSegment3d = new LineSegment3d(start, end))
                {
                    // The MELMEVEX wrappers are built while both geometry objects are still alive,
                    // before the using blocks dispose them.
                    using (var line = new Autodesk.AutoCAD.DatabaseServices.Line(start, end))
                    {
                        lines.Add((new RenvaLia.ServiceConnections.Conflicts
                                .Geometry.MELMEVEXLineSegment3d(lineSegment3d),
                            new RenvaLia.ServiceConnections.Conflicts
                                .Geometry.MELMEVEXLine(line)));
                    }
                }
            }

            return lines;
        }
    }
}
