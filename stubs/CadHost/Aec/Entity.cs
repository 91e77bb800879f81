// Stand-in for the CAD host's architectural base layer (Autodesk.Aec.DatabaseServices): the base of the civil entities.
namespace Autodesk.Aec.DatabaseServices
{
    public abstract class Entity : Autodesk.AutoCAD.DatabaseServices.Curve
    {
    }
}
