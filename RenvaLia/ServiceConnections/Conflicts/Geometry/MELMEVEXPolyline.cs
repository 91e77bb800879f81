/*
 * Copies each vertex of a lightweight polyline, in order and with its bulge, so that the polyline
 * can be built again.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXPolyline : MELMEVEXCurve
    {
        public List<(Point2d vertex, double bulge)> VertexInfo { get; set; }

        public MELMEVEXPolyline(Polyline polyline) : base(polyline)
        {
            VertexInfo = new List<(Point2d vertex, double bulge)>();

            for (var i = 0; i < polyline.NumberOfVertices; i++)
            {
                VertexInfo.Add((polyline.GetPoint2dAt(i), polyline.GetBulgeAt(i)));
            }
        }

        public override Curve GetCurve()
        {
            var polyline = new Polyline();

            for (var i = 0; i < VertexInfo.Count; i++)
            {
                // Vertices are added in stored order with zero start and end widths; a bulge of 0
                // gives a straight segment to the next vertex.
                polyline.AddVertexAt(i, VertexInfo[i].Item1, VertexInfo[i].Item2, 0, 0);
            }

            return polyline;
        }
    }
}
