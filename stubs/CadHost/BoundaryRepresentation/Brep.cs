// Stand-in for the CAD host's boundary-representation API (Autodesk.AutoCAD.BoundaryRepresentation): faces, loops and edges of a frustum solid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    /// Side face (a bounded cylinder) and flat end faces; each bounded by the rim circles.
    public class Brep : DisposableWrapper
    {
        public Brep(Entity entity)
        {
            // Only solids are accepted here; the CAD host also builds a Brep from regions and
            // surfaces.
            if (!(entity is Solid3d s)) throw new Runtime.Exception(ErrorStatus.NotApplicable, "eNotApplicable");
            var rims = s.Rims().ToList();
            var list = new List<Face>();
            var r = Math.Max(s.bottomRadius, s.topRadius) * s.Placement.Scale;
            // The side face is always a cylinder of the larger rim radius, even when the two radii
            // differ; the CAD host gives a conical surface for such a frustum.
            list.Add(new Face(new ExternalBoundedSurface(new Cylinder(s.BaseCenter, s.Axis.GetNormal(), r, s.Axis.Length)), rims));
            foreach (var rim in rims) list.Add(new Face(new ExternalBoundedSurface(new Plane(rim.Center, rim.Normal)), new[] { rim }));
            Faces = new BrepFaceCollection(list);
        }
        public BrepFaceCollection Faces { get; }
    }

    public class BrepFaceCollection : IEnumerable<Face>
    {
        readonly List<Face> faces;
        internal BrepFaceCollection(List<Face> faces) { this.faces = faces; }
        public IEnumerator<Face> GetEnumerator() => faces.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Face : DisposableWrapper
    {
        internal Face(Geometry.Surface surface, IEnumerable<CircularArc3d> rims)
        {
            Surface = surface;
            Loops = new FaceLoopCollection(rims.Select(c => new BoundaryLoop(new[] { new Edge(new ExternalCurve3d(c)) })).ToList());
        }
        public Geometry.Surface Surface { get; }
        public FaceLoopCollection Loops { get; }
    }

    public class FaceLoopCollection : IEnumerable<BoundaryLoop>
    {
        readonly List<BoundaryLoop> loops;
        internal FaceLoopCollection(List<BoundaryLoop> loops) { this.loops = loops; }
        public IEnumerator<BoundaryLoop> GetEnumerator() => loops.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BoundaryLoop : DisposableWrapper
    {
        internal BoundaryLoop(IEnumerable<Edge> edges) { Edges = new LoopEdgeCollection(edges.ToList()); }
        public LoopEdgeCollection Edges { get; }
    }

    public class LoopEdgeCollection : IEnumerable<Edge>
    {
        readonly List<Edge> edges;
        internal LoopEdgeCollection(List<Edge> edges) { this.edges = edges; }
        public IEnumerator<Edge> GetEnumerator() => edges.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Edge : DisposableWrapper
    {
        internal Edge(Curve3d curve) { Curve = curve; }
        public Curve3d Curve { get; }
    }
}
