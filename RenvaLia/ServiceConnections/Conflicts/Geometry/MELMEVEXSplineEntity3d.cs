/*
 * Captures spline-curve properties such as the parameter range, the control point and knot counts,
 * the order and the degree, on top of the stored end points. Its GetCurve3d returns null, and
 * subclasses such as the polyline curve override it to recreate a shape.
 */
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXSplineEntity3d : MELMEVEXCurve3d
    {
        public double EndParameter { get; set; }

        public double StartParameter { get; set; }

        public int NumberOfControlPoints { get; set; }

        public int NumberOfKnots { get; set; }

        public int Order { get; set; }

        public int Degree { get; set; }

        public bool IsRational { get; set; }

        public MELMEVEXSplineEntity3d(SplineEntity3d splineEntity3d) : base(splineEntity3d)
        {
            EndParameter = splineEntity3d.EndParameter;
            StartParameter = splineEntity3d.StartParameter;
            NumberOfControlPoints = splineEntity3d.NumberOfControlPoints;
            NumberOfKnots = splineEntity3d.NumberOfKnots;
            // For splines the order is normally the degree plus one; for example, a cubic has
            // order 4.
            Order = splineEntity3d.Order;
            Degree = splineEntity3d.Degree;
            IsRational = splineEntity3d.IsRational;
        }

        public override Curve3d GetCurve3d()
        {
            return null;
        }
    }
}
