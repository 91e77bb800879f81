/*
 * Stores a geometry-library elliptical arc's center, axes, radii and angles so the arc can be
 * created again.
 */
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXEllipticalArc3d : MELMEVEXCurve3d
    {
        public double EndAngle { get; set; }

        public double StartAngle { get; set; }

        public double MajorRadius { get; set; }

        public double MinorRadius { get; set; }

        public Vector3d MajorAxis { get; set; }

        public Vector3d MinorAxis { get; set; }

        public Vector3d Normal { get; set; }

        public Point3d Center { get; set; }

        public MELMEVEXEllipticalArc3d(EllipticalArc3d ellipticalArc3d) : base(ellipticalArc3d)
        {
            EndAngle = ellipticalArc3d.EndAngle;
            StartAngle = ellipticalArc3d.StartAngle;
            MajorRadius = ellipticalArc3d.MajorRadius;
            MinorRadius = ellipticalArc3d.MinorRadius;
            MajorAxis = ellipticalArc3d.MajorAxis;
            MinorAxis = ellipticalArc3d.MinorAxis;
            Normal = ellipticalArc3d.Normal;
            Center = ellipticalArc3d.Center;
        }

        public override Curve3d GetCurve3d()
        {
            // The minor axis is recomputed as the normal crossed with the major axis, which is
            // perpendicular to both; with normal Z and major axis X it gives Y. The radii are
            // passed separately, so the axis lengths don't set the size.
            return new EllipticalArc3d(Center, MajorAxis, Normal.CrossProduct(MajorAxis), MajorRadius, MinorRadius, StartAngle, EndAngle);
        }
    }
}
