/*
 * Translates an entity in place by the vector from one point to another, with a 2D overload.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace PipeNetworkStructureReport.Extensions
{
    public static class EntityExtensions
    {
        public static void Move(this Entity ent, Point3d fromPoint, Point3d toPoint)
        {
            var travel = fromPoint.GetVectorTo(toPoint);

            ent.TransformBy(Matrix3d.Displacement(travel));
        }

        public static void Move(this Entity ent, Point2d fromPoint, Point2d toPoint)
        {
            // Both points are lifted to Z 0, so the displacement has no Z component and the entity
            // keeps its elevation.
            var travel = fromPoint.ToPoint3d().GetVectorTo(toPoint.ToPoint3d());

            ent.TransformBy(Matrix3d.Displacement(travel));
        }
    }
}
