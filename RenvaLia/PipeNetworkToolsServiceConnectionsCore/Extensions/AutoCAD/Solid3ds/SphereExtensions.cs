/*
 * Represents a sphere by count full circles through its center, each returned as a paired arc
 * wrapper and database curve. The normal of each circle's plane is the Z axis rotated about the
 * world X axis by an equal share of a full turn, so every circle passes through center plus and
 * minus radius along X. SurfaceExtensions.TryGetEdges calls this with a count of 8. A count of
 * zero or less returns an empty list.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;

using Line = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXLine;
using MELMEVEXCircularArc3d = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCircularArc3d;
using MELMEVEXCurve = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCurve;
using MELMEVEXCurve3d = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCurve3d;
using MELMEVEXLineSegment3d = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXLineSegment3d;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD.Solid3ds
{
    public static class SphereExtensions
    {
        public static List<(MELMEVEXCurve3d melmevexCurve3d, MELMEVEXCurve melmevexDbCurve)> GetEdges(this Sphere sphere,
            int count)
        {
            var lines = new List<(MELMEVEXCurve3d melmevexCurve3d, MELMEVEXCurve melmevexDbCurve)>();

            var center = sphere.Center;
            var radius = sphere.Radius;
            var zAxis = Vector3d.ZAxis;
            var xAxis = Vector3d.XAxis;

            for (var i = 0; i < count; i++)
            {
                // For count 8 the angles are 0, pi/4, and so on up to 7pi/4. Angles a and a + pi
                // give opposite normals, which describe the same circle plane.
                var angle = (Math.PI * 2) / count * i;

                var matrix = Matrix3d.Rotation(angle, xAxis, center);

                var vec = zAxis.TransformBy(matrix);

                // Vec stays in the YZ plane, so it is perpendicular to X and this cross product is
                // never zero. It yields a reference direction lying in the circle's plane.
                var vec2 = vec.CrossProduct(xAxis).GetNormal();

                using (var circularArc3d = new CircularArc3d(
                           center,
                           vec,
                           vec2,
                           radius,
                           0,
                           Math.PI * 2))
                {
                    lines.Add((new MELMEVEXCircularArc3d(circularArc3d), circularArc3d.ConvertToCurve()));
                }
            }

            return lines;
        }
    }
}
