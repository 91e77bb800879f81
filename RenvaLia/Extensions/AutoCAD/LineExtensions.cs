/*
 * Finds where two lines cross, taking only points that lie on both actual segments and not on
 * their extensions.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class LineExtensions
    {
        #region Public Methods

        public static bool TryGetIntersectPoint(this Line line, Line otherLine, out Point3d intersectPt)
        {
            var pts = new Point3dCollection();
            var gsMarker = IntPtr.Zero;
            var thisPlane = new Plane();
            line.IntersectWith(otherLine, Intersect.OnBothOperands, thisPlane, pts, gsMarker, gsMarker);

            if (pts.Count == 0)
            {
                intersectPt = new Point3d();
                return false;
            }

            // If several points are reported, the first is used; on failure the out point is the
            // origin.
            intersectPt = pts[0];
            return true;
        }

        #endregion
    }
}
