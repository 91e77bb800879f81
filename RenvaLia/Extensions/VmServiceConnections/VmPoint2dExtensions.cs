/*
 * Converts VmPoint2d values into AutoCAD geometry points, either as a 3D point on the Z = 0 plane
 * or as a 2D point, copying X and Y unchanged.
 */
using Autodesk.AutoCAD.Geometry;
using ZalteVia.Preview;

namespace RenvaLia.Extensions.VmServiceConnections
{
    public static class VmPoint2dExtensions
    {
        /// <summary>
        /// The point is placed at Z = 0.
        /// </summary>
        public static Point3d ToPoint3d(this VmPoint2d vmPoint2d)
        {
            return new Point3d(vmPoint2d.X, vmPoint2d.Y, 0);
        }

        /// <summary>
        /// Copies X and Y only and gives a 2D point with no Z, unlike ToPoint3d.
        /// </summary>
        public static Point2d ToPoint2d(this VmPoint2d vmPoint2d)
        {
            return new Point2d(vmPoint2d.X, vmPoint2d.Y);
        }
    }
}
