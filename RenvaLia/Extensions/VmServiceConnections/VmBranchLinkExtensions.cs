/*
 * Deletes a link's pipe from the drawing by turning its stored hexadecimal handle string into an
 * object id, looked up in the working database and then in its xref databases.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using ZalteVia.ViewModels.ServiceConnections;

namespace RenvaLia.Extensions.VmServiceConnections
{
    public static class VmBranchLinkExtensions
    {
        public static void DeletePipe(this VmBranchLink link)
        {
            var objId = link.PipeObjId.ToObjectId();

            objId.Delete();
        }
    }
}
