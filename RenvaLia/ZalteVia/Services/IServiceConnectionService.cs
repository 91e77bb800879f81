/*
 * Declares the per-connection drawing operations: delete or update one service connection, and
 * highlight, unhighlight or zoom to a list of object ids, on top of the shared base members.
 */
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.ViewModels.ServiceConnections;
using System.Collections.Generic;

namespace ZalteVia.Services
{
    /// <summary>
    /// Updates, deletes and shows the service connections of the drawing.
    /// </summary>
    public interface IServiceConnectionService : IServiceConnectionServiceBase
    {
        void DeleteServiceConnection(VmServiceConnectionBase vmServiceConn);
        void Highlight(List<IAcadObjectId> objectIdsToHighlight, bool shouldHighlight);
        void UpdateServiceConnection(VmServiceConnectionBase vmServConn, bool checkForMain);
        void ZoomToService(List<IAcadObjectId> objectIds);
    }
}
