/*
 * Collects edge curves from a 3D solid by walking its boundary representation one face at a time.
 * Each face's surface first goes to SurfaceExtensions.TryGetEdges, which adds synthetic lines or
 * circles for cylinders and spheres. Sphere faces stop there. Every other face, cylinders
 * included, also adds its loop edges, each turned into a paired geometry curve and database curve.
 * An error inside one face's loops is logged as a debug message and the walk moves on to the next
 * face. An error in the walk as a whole is logged as an error, and the edges gathered so far are
 * still returned.
 */
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;

using MELMEVEXCurve = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCurve;
using MELMEVEXCurve3d = RenvaLia.ServiceConnections.Conflicts.Geometry.MELMEVEXCurve3d;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD.Solid3ds
{
    public static class Solid3dExtensions
    {
        /// <summary>
        /// Gets all edges from a Solid3d object as lines and curves
        /// </summary>
        /// <param name="solid">The Solid3d object</param>
        /// <returns>List of line or curve geometries</returns>
        public static List<(MELMEVEXCurve3d melmevexCurve3d, MELMEVEXCurve melmevexDbCurve)> GetEdges(this Solid3d solid)
        {
            var edges = new List<(MELMEVEXCurve3d melmevexCurve3d, MELMEVEXCurve melmevexDbCurve)>();

            try
            {
                using (var brep = new Brep(solid as Entity))
                {
                    foreach (var face in brep.Faces)
                    {
                        var surface = face.Surface;

                        // The boolean result is ignored; anything added to the list stays whatever
                        // the face type turns out to be.
                        SurfaceExtensions.TryGetEdges(surface, ref edges);

                        // For a bounded sphere face, whatever TryGetEdges added is all that face
                        // contributes; its loop edges are not read.
                        if (surface is ExternalBoundedSurface eb && eb.IsSphere)
                        {
                            continue;
                        }

                        // Process face loops
                        try
                        {
                            foreach (var loop in face.Loops)
                            {
                                foreach (var edge in loop.Edges)
                                {
                                    var convertedCurve = edge.Curve;
                                    var melmevexCurve3d = edge.Curve.GetMELMEVEXCurve3d();
                                    // Edge curves that GetMELMEVEXCurve3d cannot map come back null
                                    // and are left out.
                                    if (melmevexCurve3d == null)
                                    {
                                        continue;
                                    }

                                    var melmevexDbCurve = convertedCurve.ConvertToCurve();

                                    edges.Add((melmevexCurve3d, melmevexDbCurve));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Edges this face added before the failure stay in the list, and the
                            // remaining faces are still processed.
                            RenvaLia.Utilities.Utils.WriteDebugMessage($"Error getting edges from Solid3d: {ex.Message}",
                                "GetEdges");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaLia.Utilities.Utils.WriteErrorMessage($"Error getting edges from Solid3d: {ex.Message}", "GetEdges");
            }

            return edges;
        }
    }
}
