/*
 * Base for stored geometry that can recreate a geometry-library Curve3d.
 */
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public abstract class MELMEVEXEntity3d
    {
        public abstract Curve3d GetCurve3d();
    }
}
