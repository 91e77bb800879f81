/*
 * Collects a 2D polyline's vertex objects by opening each child vertex id read-only through the
 * database's current top transaction, so the caller must already have a transaction open.
 */
using System.Collections.Generic;
using System.Diagnostics.Extensions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.GeometryExtensions
{
    /// <summary>
    /// Polyline2d extensions.
    /// </summary>
    public static class Polyline2dExtension
    {
        /// <summary>
        /// Gets the vertices.
        /// </summary>
        /// <param name="pline">The pline.</param>
        /// <returns></returns>
        /// <exception cref="Autodesk.AutoCAD.Runtime.Exception">ErrorStatus.NoDatabase</exception>
        public static List<Vertex2d> GetVertices(this Polyline2d pline)
        {
            Assert.IsNotNull(pline, nameof(pline));

            // If no transaction is open, this throws ErrorStatus.NoDatabase instead of starting
            // one.
            Transaction? tr = pline.Database.TransactionManager.TopTransaction ??
                              throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase);

            List<Vertex2d> vertices = new List<Vertex2d>();
            foreach (ObjectId vertId in pline)
            {
                var vert = (Vertex2d)tr.GetObject(vertId, OpenMode.ForRead);
                // Spline control vertices are dropped. A splined polyline therefore yields only
                // its other vertex types.
                if (vert.VertexType != Vertex2dType.SplineControlVertex)
                    vertices.Add(vert);
            }

            return vertices;
        }
    }
}
