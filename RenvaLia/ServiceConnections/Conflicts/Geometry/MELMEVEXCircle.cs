/*
 * Stores a circle's geometry, copied from an AutoCAD Circle, so that an equal circle can be
 * created again from the stored values.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXCircle : MELMEVEXCurve
    {
        public double Diameter { get; set; }

        public double Circumference { get; set; }

        public Vector3d Normal { get; set; }

        public double Thickness { get; set; }

        public double Radius { get; set; }

        public Point3d Center { get; set; }

        public MELMEVEXCircle(Circle circle) : base(circle)
        {
            Radius = circle.Radius;
            Diameter = circle.Diameter;
            Circumference = circle.Circumference;
            Normal = circle.Normal;
            Center = circle.Center;
            Thickness = circle.Thickness;
        }

        public override Curve GetCurve()
        {
            // The new circle is built from the center, normal and radius; it is a fresh object
            // that is not in any database.
            return new Circle(Center, Normal, Radius);
        }
    }
}
