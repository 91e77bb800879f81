/*
 * Base for stored entity geometry that can recreate an AutoCAD Curve.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public abstract class MELMEVEXEntity
    {
        public abstract Curve GetCurve();
    }
}
