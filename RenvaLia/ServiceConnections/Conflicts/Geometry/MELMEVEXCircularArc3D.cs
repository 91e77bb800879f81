/*
 * Copies the defining values of a geometry-library circular arc so the arc can be recreated,
 * together with the end points captured by the base class.
 */
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXCircularArc3d : MELMEVEXCurve3d
    {
        public double EndAngle { get; set; }

        public double StartAngle { get; set; }

        public double Radius { get; set; }

        public Vector3d ReferenceVector { get; set; }

        public Vector3d Normal { get; set; }

        public Point3d Center { get; set; }

        public MELMEVEXCircularArc3d(CircularArc3d circularArc3d) : base(circularArc3d)
        {
            EndAngle = circularArc3d.EndAngle;
            StartAngle = circularArc3d.StartAngle;
            Radius = circularArc3d.Radius;
            ReferenceVector = circularArc3d.ReferenceVector;
            Normal = circularArc3d.Normal;
            Center = circularArc3d.Center;
        }

        public override Curve3d GetCurve3d()
        {
            // The reference vector fixes where angle zero lies in the arc's plane, so the start
            // and end angles keep their meaning when the arc is recreated.
            return new CircularArc3d(Center, Normal, ReferenceVector, Radius, StartAngle, EndAngle);
        }
    }
}
