/*
 * Holds an arc's geometry as plain values copied from an AutoCAD Arc, so that a new Arc can be
 * built from them later.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXArc : MELMEVEXCurve
    {
        public double TotalAngle { get; set; }

        public double Length { get; set; }

        public Vector3d Normal { get; set; }

        public double Thickness { get; set; }

        public double EndAngle { get; set; }

        public double StartAngle { get; set; }

        public double Radius { get; set; }

        public Point3d Center { get; set; }

        public MELMEVEXArc(Arc arc) : base(arc)
        {
            TotalAngle = arc.TotalAngle;
            Length = arc.Length;
            Normal = arc.Normal;
            Thickness = arc.Thickness;
            EndAngle = arc.EndAngle;
            StartAngle = arc.StartAngle;
            Radius = arc.Radius;
            Center = arc.Center;
        }

        public override Curve GetCurve()
        {
            // The rebuilt arc is defined by its center, normal and radius and by its start and end
            // angles, which are in radians and measured in the plane of the normal.
            return new Arc(Center, Normal, Radius, StartAngle, EndAngle);
        }
    }
}
