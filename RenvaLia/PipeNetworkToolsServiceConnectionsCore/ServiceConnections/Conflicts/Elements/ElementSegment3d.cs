using PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD;
using PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD.Solid3ds;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.ServiceConnections.Conflicts.Geometry;
using SCSettings.Enums;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements
{
    /// <summary>
    /// A single segment of a <see cref="Polyline3d"/> or <see cref="FeatureLine"/>.
    /// </summary>
    public class ElementSegment3d : ElementBase, IEquatable<ElementSegment3d>
    {
        /// <summary>
        /// Gets or sets the segment.
        /// </summary>
        /// <value>
        /// The segment.
        /// </value>
        public int Segment { get; set; }

        /// <summary>
        /// Gets or sets the start point.
        /// </summary>
        /// <value>
        /// The start point.
        /// </value>
        public Point3d StartPoint { get; set; }

        /// <summary>
        /// Gets or sets the end point.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        public Point3d EndPoint { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementSegment3d"/> class.
        /// </summary>
        /// <param name="poly3d">The poly3d.</param>
        /// <param name="segment">The segment.</param>
        /// <param name="startPt">The start point.</param>
        /// <param name="endPt">The end point.</param>
        public ElementSegment3d(Polyline3d poly3d, int segment, Point3d startPt, Point3d endPt) : base(poly3d, ServiceConnectionConflictStatus.Polyline3d)
        {
            // Segment is the zero-based index of the start vertex, so segment i runs from vertex i
            // to vertex i + 1.
            Segment = segment;
            StartPoint = startPt;
            EndPoint = endPt;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementSegment3d"/> class.
        /// </summary>
        /// <param name="fl">The fl.</param>
        /// <param name="segment">The segment.</param>
        /// <param name="startPt">The start point.</param>
        /// <param name="endPt">The end point.</param>
        public ElementSegment3d(FeatureLine fl, int segment, Point3d startPt, Point3d endPt) : base(fl, ServiceConnectionConflictStatus.FeatureLine)
        {
            Segment = segment;
            StartPoint = startPt;
            EndPoint = endPt;
        }

        /// <summary>
        /// Creates from polyline3ds.
        /// </summary>
        /// <param name="poly3d">The poly3d.</param>
        /// <returns></returns>
        public static IEnumerable<ElementSegment3d> CreateFromPolyline3d(Polyline3d poly3d)
        {
            List<ElementSegment3d> output = new List<ElementSegment3d>();
            // Vertex ids come in polyline order, and opening each one needs an active transaction.
            var verts = poly3d.Cast<ObjectId>().ToList();
            // The loop stops one short, so 4 vertices give segments 0 to 2, and 0 or 1 vertex
            // gives none.
            for (var i = 0; i < verts.Count-1; i++)
            {
                var start = verts[i].GetObject(OpenMode.ForRead) as PolylineVertex3d;
                var end = verts[i + 1].GetObject(OpenMode.ForRead) as PolylineVertex3d;

                var startPt = start.Position;
                var endPt = end.Position;
                
                output.Add(new ElementSegment3d(poly3d, i, startPt, endPt));
            }

            return output;
        }

        /// <summary>
        /// Creates from feature lines.
        /// </summary>
        /// <param name="featureLine">The feature line.</param>
        /// <returns></returns>
        public static IEnumerable<ElementSegment3d> CreateFromFeatureLine(FeatureLine featureLine)
        {
            List<ElementSegment3d> output = new List<ElementSegment3d>();

            // Only elevation points define segments, so other feature line points do not split a
            // segment.
            var points = featureLine.GetPoints(FeatureLinePointType.ElevationPoint);
            for (var i = 0; i < points.Count-1; i++)
            {
                var startPt = points[i];
                var endPt = points[i+1];

                output.Add(new ElementSegment3d(featureLine, i, startPt, endPt));
            }

            return output;
        }

        /// <summary>
        /// Gets the edges of an element.
        /// </summary>
        /// <returns>
        /// A list of 3d curves and 2d curves.
        /// </returns>
        public override List<(MELMEVEXCurve3d curve3d, MELMEVEXCurve curve)> GetEdges()
        {
            // Edges and Body are built together on the first call and cached after that.
            if (Edges != null) return Edges;

            //initial vars
            var radius = 0.1;
            // The cylinder's height equals the segment length, so it spans exactly from start to
            // end after alignment.
            var seglen = StartPoint.DistanceTo(EndPoint);

            // A segment whose end points coincide has no length, so it has no solid and no edges.
            if (StartPoint.IsEqualTo(EndPoint))
            {
                Edges = new List<(MELMEVEXCurve3d curve3d, MELMEVEXCurve curve)>();
                return Edges;
            }

            //create a cylinder with a radius of 0.1, centered on 0,0,0 along the z axis
            var solid3d = new Solid3d();
            // CreateFrustum centres the solid on the origin with its height along Z, so it spans
            // -seglen/2 to +seglen/2.
            solid3d.CreateFrustum(seglen, radius, radius, radius);

            //find the vector from start to end and get the normal of that 
            //direction vector for use in alignment mtx
            var fwd = EndPoint - StartPoint;
            var zax = fwd.GetNormal();

            //select a vector that is not on the same plane as the zax
            var yax = Vector3d.XAxis;
            // Crossing with a parallel vector would give a zero vector, so Y is used when the
            // segment runs along X.
            if (zax.IsParallelTo(Vector3d.XAxis, Tolerance.Global))
                yax = Vector3d.YAxis;
            
            //cross zax with the yax to get a new normal that is guaranteed
            //to not be on the same plane as yax & zax
            var xax = zax.CrossProduct(yax).GetNormal();

            //now cross xax with zax to get a yax that is on the same plane as
            //xax & zax but also not the same vector as the first "guessed" one
            yax = (xax.CrossProduct(zax)).GetNormal();

            //create a cs centered on the segment to transform the solid3d into
            var newcs = Matrix3d.AlignCoordinateSystem(
                Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                StartPoint + fwd / 2.0, yax, xax, zax);
            // The origin maps to the midpoint and Z maps to the segment direction, e.g. start
            // (0,0,0) and end (10,0,0) give centre (5,0,0) with Z along +X.
            solid3d.TransformBy(newcs);
            Edges = solid3d.GetEdges();
            // The solid is kept so GetBody can reuse it and Dispose can release it.
            Body = solid3d;
            return Edges;
        }

        /// <summary>
        /// Gets the body.
        /// </summary>
        /// <returns>
        /// A solid3d.
        /// </returns>
        public override Solid3d? GetBody()
        {
            if (Body != null) return Body;
            // GetEdges builds the body as a side effect.
            GetEdges();
            return Body;
        }

        /// <summary>
        /// Equalities the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(ElementSegment3d other)
        {
            if (other is null) return false;

            // All segments of one polyline share an ObjectId, so index and end points, compared
            // within the global tolerance, tell them apart.
            return ObjId == other.ObjId && Segment == other.Segment && StartPoint.IsEqualTo(other.StartPoint) && EndPoint.IsEqualTo(other.EndPoint);
        }

        /// <summary>
        /// Equalities the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public override bool Equals(ElementBase other)
        {
            // Only another segment can be equal, even when a different element type has the same
            // ObjectId.
            if (other is ElementSegment3d segment3d) 
                return Equals(segment3d);
            
            return false;
        }

        /// <summary>
        /// Equalities the specified object.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public override bool Equals(object? obj)
        {
            if (obj is ElementSegment3d element3d)
                return Equals(element3d);
            return false;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            var hashCode = ObjId.GetHashCode();
            unchecked
            {
                // The 397 multiplier mixes the fields, and unchecked lets the products wrap
                // without throwing.
                hashCode = (hashCode * 397) ^ Segment;
                hashCode = (hashCode * 397) ^ StartPoint.GetHashCode();
                hashCode = (hashCode * 397) ^ EndPoint.GetHashCode();
            }

            return hashCode;
        }
    }
}
