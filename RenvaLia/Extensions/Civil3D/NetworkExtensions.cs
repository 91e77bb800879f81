/*
 * Reads the pipes of a Civil 3D pipe network and adds structures to it, using the part family and
 * size held by a part-selection view model.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using ZalteVia.ViewModels.Settings;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.Extensions.Civil3D
{
    public static class NetworkExtensions
    {
        public static List<Pipe> GetPipes(this Network network)
        {
            // Ids that do not open as a Pipe are dropped, so the list holds only pipes.
            return network.GetPipeIds().OfType<ObjectId>().Select(o => o.GetObject(OpenMode.ForRead) as Pipe).Where(p => p!= null).ToList();
        }
        public static ObjectId CreateStructure(this Network network, VmPartSelect partSelect, Autodesk.AutoCAD.Geometry.Point3d location)
        {
            ObjectId structureObjId = ObjectId.Null;
            // Rotation is 0, and the new structure's id comes back through the ref argument, which
            // starts as ObjectId.Null.
            network.AddStructure(partSelect.PartFamily.PartFamilyId.ToObjectId(), partSelect.PartSize.PartSizeId.ToObjectId(), location, 0, ref structureObjId, false);
            return structureObjId;
        }
    }
}
