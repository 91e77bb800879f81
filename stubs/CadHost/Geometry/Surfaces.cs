// Stand-in for the CAD host's geometry API (Autodesk.AutoCAD.Geometry): planes and the analytic surfaces of solid faces.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract class Surface : Entity3d
    {
    }

    public abstract class PlanarEntity : Surface
    {
        public Point3d Origin { get; protected set; }
        public Vector3d Normal { get; protected set; } = Vector3d.ZAxis;
        /// In-plane axes by the arbitrary-axis rule.
        internal Vector3d XAxis
        {
            get
            {
                var n = Normal;
                var x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(n) : Vector3d.ZAxis.CrossProduct(n);
                return x.GetNormal();
            }
        }
        internal Vector3d YAxis => Normal.CrossProduct(XAxis).GetNormal();
    }

    public class Plane : PlanarEntity
    {
        public Plane() { Origin = Point3d.Origin; Normal = Vector3d.ZAxis; }
        public Plane(Point3d origin, Vector3d normal) { Origin = origin; Normal = normal.GetNormal(); }
    }

    public class Cylinder : Surface
    {
        internal Cylinder(Point3d origin, Vector3d axis, double radius, double height) { Origin = origin; AxisOfSymmetry = axis; Radius = radius; Height = new Interval(0, height); }
        public Point3d Origin { get; }
        public Vector3d AxisOfSymmetry { get; }
        public double Radius { get; }
        public Interval Height { get; }
    }

    /// <summary>
    /// Nothing here sets Center or Radius, so every Sphere has the default point and radius 0,
    /// while the library's Sphere takes both through its constructors.
    /// </summary>
    public class Sphere : Surface
    {
        public Point3d Center { get; }
        public double Radius { get; }
    }

    public class ExternalSurface : Surface
    {
    }

    public class ExternalBoundedSurface : Surface
    {
        internal ExternalBoundedSurface(Surface baseSurface) { BaseSurface = baseSurface; }
        public Surface BaseSurface { get; }
        public bool IsSphere => BaseSurface is Sphere;
    }
}
