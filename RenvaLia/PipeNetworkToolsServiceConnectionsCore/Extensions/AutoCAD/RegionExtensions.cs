/*
 * Tests whether two regions overlap by comparing the area of their union with the sum of their
 * separate areas, working on clones so the inputs are not changed.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Tol = Autodesk.AutoCAD.Geometry.Tolerance;
using Point2d = Autodesk.AutoCAD.Geometry.Point2d;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;
using SCSettings.Extensions;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD
{
    /// <summary>
    /// Extension class for <see cref="Region"/>.
    /// </summary>
    public static class RegionExtensions
    {
        /// <summary>
        /// Determines whether <paramref name="r1"/> overlaps with
        /// <paramref name="r2"/>.
        /// </summary>
        public static bool RegionsOverlap(this Region r1, Region r2)
        {
            if (r1 == null || r2 == null)
            {
                return false;
            }
            using (var nr1 = r1.Clone() as Region)
            using (var nr2 = r2.Clone() as Region)
            {
                try
                {
                    double area1 = nr1.Area;
                    double area2 = nr2.Area;
                    // The union is done on the clones because BooleanOperation changes nr1 and
                    // uses up nr2.
                    nr1.BooleanOperation(BooleanOperationType.BoolUnite, nr2);
                    double area3 = nr1.Area;
                    // Shared area makes the union smaller than the sum: areas 10 and 6 with a
                    // union of 14 give true, and disjoint regions with a union of 16 give false.
                    // Regions that only touch along an edge also give false, because of the 1e-6
                    // margin.
                    return area3 < area1 + area2 - 1e-6;
                }
                catch 
                {
                    // A failed Boolean operation is reported as no overlap.
                    return false;
                }
            }
        }
    }
}
