/*
 * Deletes a node's structure from the drawing by turning its stored handle string into an object
 * id.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using ZalteVia.ViewModels.ServiceConnections;

namespace RenvaLia.Extensions.VmServiceConnections
{
    public static class VmBranchNodeExtensions
    {
        public static void DeleteStructure(this VmBranchNode node)
        {
            // Null nodes are ignored, so callers can pass an empty link end.
            if (node is null)
                return;

            var objId = node.StructureObjId.ToObjectId();

            objId.Delete();
        }
    }
}
