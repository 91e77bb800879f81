/*
 * Base for stored geometry-library curves that keeps their end points. The base GetCurve3d returns
 * null, so subclasses supply the shape.
 */
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXCurve3d : MELMEVEXEntity3d
    {
        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        public bool HasEndPoint { get; set; }

        public bool HasStartPoint { get; set; }

        public MELMEVEXCurve3d(Curve3d curve3D)
        {
            HasStartPoint = curve3D.HasStartPoint;

            // A missing start or end point is stored as the origin, so read the matching Has flag
            // first.
            StartPoint = !HasStartPoint ? new Point3d() : curve3D.StartPoint;

            HasEndPoint = curve3D.HasEndPoint;

            EndPoint = !HasEndPoint ? new Point3d() : curve3D.EndPoint;
        }

        public override Curve3d GetCurve3d()
        {
            return null;
        }
    }
}
