/*
 * Keeps an AutoCAD Ellipse's axes, angles and center as plain values so that an equivalent ellipse
 * can be built again.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXEllipse : MELMEVEXCurve
    {
        public double MinorRadius { get; set; }

        public double MajorRadius { get; set; }

        public double EndAngle { get; set; }

        public double StartAngle { get; set; }

        public double RadiusRatio { get; set; }

        public Vector3d MinorAxis { get; set; }

        public Vector3d MajorAxis { get; set; }

        public Vector3d Normal { get; set; }

        public Point3d Center { get; set; }

        public MELMEVEXEllipse(Ellipse ellipse) : base(ellipse)
        {
            MinorRadius = ellipse.MinorRadius;
            MajorRadius = ellipse.MajorRadius;
            EndAngle = ellipse.EndAngle;
            StartAngle = ellipse.StartAngle;
            RadiusRatio = ellipse.RadiusRatio;
            MinorAxis = ellipse.MinorAxis;
            MajorAxis = ellipse.MajorAxis;
            Normal = ellipse.Normal;
            Center = ellipse.Center;
        }

        public override Curve GetCurve()
        {
            // The length of the major axis vector carries the major radius, and the radius ratio
            // gives the minor one: a major axis of length 4 with a ratio of 0.5 gives a minor
            // radius of 2.
            return new Ellipse(Center, Normal, MajorAxis, RadiusRatio, StartAngle, EndAngle);
        }
    }
}
