using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;

namespace RenvaLia.Extensions.Civil3D
{
    public static class PipeExtensions
    {
        /// <summary>
        /// Gets the bulge if available, otherwise returns 0.0
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static double GetBulge(this Pipe pipe)
        {
            // Only curved pipes carry a bulge; straight ones give 0, which leaves the polyline
            // segment straight.
            if (pipe.SubEntityType == PipeSubEntityType.Curved)
                return pipe.CurveGeometry.Bulge;
            return 0.0;
        }
        /// <summary>
        /// If Arc will return point on the arc not a straight line, and elevation at the point will follow a straight line
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static Polyline GetPolyline(this Pipe pipe)
        {
            // The polyline is flat, in 2D, and not added to any database, so callers must dispose
            // it.
            Polyline polyline = new Polyline();
            polyline.AddVertexAt(polyline.NumberOfVertices, pipe.StartPoint.ToPoint2d(), 0, 0, 0);
            polyline.AddVertexAt(polyline.NumberOfVertices, pipe.EndPoint.ToPoint2d(), 0, 0, 0);

            double bulge = pipe.GetBulge();
            if (bulge != 0.0)
                polyline.SetBulgeAt(0, bulge);
            return polyline;
        }


        /// <summary>
        /// Returns 3d point of the closest point horizontally between the south point of the pipe and one point.
        /// Use this to find out elevation of a point on the polyline, and distance
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="pt3d"></param>
        /// <returns></returns>
        public static Point3d GetClosestPointHorizontalTo(this Pipe pipe, Point3d pt3d, out double distanceFromStart)
        {
            using (var polyline = pipe.GetPolyline())
            {
                // Both points lie in the polyline's plane, so the match and its distance are
                // horizontal only and ignore elevation.
                var pt3d2 = polyline.GetClosestPointTo(pt3d, false);
                distanceFromStart = polyline.GetDistAtPoint(pt3d2);
                return pt3d2;
            }
        }



        /// <summary>
        /// Gets the closest distance between a pipe and another point, using only horizontal distance.
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="pt3d"></param>
        /// <returns></returns>
        public static double GetClosestDistanceHorizontalTo(this Pipe pipe, Point3d pt3d)
        {
            using (var polyline = pipe.GetPolyline())
            {
                Point2d pt2d2 = polyline.GetClosestPointTo(pt3d, false).ToPoint2d();
                return pt2d2.GetDistanceTo(pt3d.ToPoint2d());
            }
        }

        /// <summary>
        /// Gets the elevation of the pipe at a point
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="pt3d"></param>
        /// <returns></returns>
        public static double GetElevationAtPoint(this Pipe pipe, Point3d pt3d)
        {
            Point3d closesPoint = pipe.GetClosestPointHorizontalTo(pt3d, out double dist);
            // Elevation grows in step with the 2D distance from the start, e.g. start Z 10, slope
            // -0.02 and 50 along gives 9.
            return pipe.StartPoint.Z + pipe.GetSlope() * dist;
        }


        /// <summary>
        /// Gets the slope of the pipe.
        /// </summary>
        /// <returns></returns>
        public static double GetSlope(this Pipe pipe)
        {
            // Rise over 2D centre-to-centre length; a zero length would divide by zero.
            return (pipe.EndPoint.Z - pipe.StartPoint.Z) / pipe.Length2DCenterToCenter;
        }

        /// <summary>
        /// Round and rectangular shapes give the inner diameter or width; every other shape gives
        /// the inner height.
        /// </summary>
        public static double GetInnerDiameterOrHeight(this Pipe pipe)
        {
            switch (pipe.CrossSectionalShape)
            {
                case SweptShapeType.Round:
                case SweptShapeType.Rectangular:
                    {
                        return pipe.InnerDiameterOrWidth;
                    }
                case SweptShapeType.Box:
                case SweptShapeType.Elliptical:
                case SweptShapeType.GothicArch:
                case SweptShapeType.Arch:
                case SweptShapeType.Eggshaped:
                    {
                        return pipe.InnerHeight;
                    }
            }
            return pipe.InnerHeight;
        }




        /// <summary>
        /// NaN means the pipe does not touch this structure, so callers have to test for it.
        /// </summary>
        public static double GetInvertAtStructure(this Pipe pipe, ObjectId structureObjId)
        {
            if (pipe.StartStructureId == structureObjId)
                return pipe.StartPoint.Z;
            if (pipe.EndStructureId == structureObjId)
                return pipe.EndPoint.Z;
            return double.NaN;
        }


        /// <summary>
        /// If a part is connected at the end (start or end)
        /// </summary>
        /// <param name="structureObjIdToTest"></param>
        /// <param name="connectionType"></param>
        /// <param name="structureObjIdToDelete"></param>
        /// <returns></returns>
        public static bool ShouldDeleteStructureAtEnd(this Pipe pipe, ObjectId structureObjIdToTest, ConnectorPositionType connectionType, out ObjectId structureObjIdToDelete)
        {
            structureObjIdToDelete = ObjectId.Null;
            if (!structureObjIdToTest.IsValid())
                return false;
            var isStartOfPipe = connectionType == ConnectorPositionType.Start;
            ObjectId validOriginalPipeStructure = isStartOfPipe ? pipe.StartStructureId : pipe.EndStructureId;
            // If the pipe already ends at the test structure, nothing has to be deleted.
            if (structureObjIdToTest == validOriginalPipeStructure)
                return false;
            structureObjIdToDelete = validOriginalPipeStructure;
            return true;
        }





    }
}
