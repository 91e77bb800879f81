/*
 * Lifts a 2D point into 3D at Z zero or at a given elevation, e.g. (2,3) with elevation 5 gives
 * (2,3,5).
 */
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class Point2dExtensions
    {
        #region Public Methods

        public static Point3d ToPoint3d(this Point2d pt2d)
        {
            return new Point3d(pt2d.X, pt2d.Y, 0);
        }

        public static Point3d ToPoint3d(this Point2d pt2d, double elevation)
        {
            return new Point3d(pt2d.X, pt2d.Y, elevation);
        }

        #endregion
    }
}
