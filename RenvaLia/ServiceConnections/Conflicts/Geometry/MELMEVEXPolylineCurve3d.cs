/*
 * Stores a 3D polyline curve's points, taken from a separately passed point collection, so that
 * the curve can be recreated.
 */
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXPolylineCurve3d : MELMEVEXSplineEntity3d
    {
        public int NumberOfFitPoints { get; set; }

        public List<Point3d> Points { get; set; }

        public MELMEVEXPolylineCurve3d(Point3dCollection point3dColl, PolylineCurve3d polylineCurve3d)
            : base(polylineCurve3d)
        {
            Points = point3dColl.Cast<Point3d>().ToList();

            NumberOfFitPoints = polylineCurve3d.NumberOfFitPoints;
        }

        public override Curve3d GetCurve3d()
        {
            // The recreated curve is built from the stored points alone, joined in list order.
            var polylineCurve3d =
                new PolylineCurve3d(new Point3dCollection(Points.ToArray()));

            return polylineCurve3d;
        }
    }
}
