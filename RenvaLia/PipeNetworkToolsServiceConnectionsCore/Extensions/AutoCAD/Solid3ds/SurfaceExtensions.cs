/*
 * Adds approximate edge curves for a geometry surface to the caller's list and reports whether it
 * did. A bounded surface is unwrapped to its base surface and tried again. Cylinders get eight
 * axial lines and spheres get eight circles. Planes, external surfaces and any other type add
 * nothing and return false.
 */
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

using MELMEVEXCurve = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCurve;
using MELMEVEXCurve3d = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCurve3d;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD.Solid3ds
{
    public static class SurfaceExtensions
    {
        public static bool TryGetEdges(this Surface surface, ref List<(MELMEVEXCurve3d melmevexCurve3d, MELMEVEXCurve melmevexDbCurve)> edges)
        {
            // If the base surface of a bounded surface cannot be handled, control falls through to
            // the final return false.
            if (surface is ExternalBoundedSurface eb)
            {
                if (eb.BaseSurface.TryGetEdges(ref edges))
                {
                    return true;
                }
            }
            else if (surface is Cylinder cylinder)
            {
                var cylinderEdges = cylinder.GetEdges();

                edges.AddRange(cylinderEdges);

                return true;
            }
            else if (surface is Sphere sphere)
            {
                var sphereEdges = sphere.GetEdges(8);

                edges.AddRange(sphereEdges);

                return true;
            }
            else if (surface is Plane)
            {
                return false;
            }
            else if (surface is ExternalSurface)
            {
                return false;
            }

            return false;
        }
    }
}
