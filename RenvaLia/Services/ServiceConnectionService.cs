/*
 * Deletes, rebuilds, highlights and zooms to service connections in the active AutoCAD document,
 * working from their view models. DeleteServiceConnection and UpdateServiceConnection use the same
 * nesting: the EraseOverrule lock, then the document lock, then a transaction that is committed
 * last. Both catch every exception, report it through Utils.WriteErrorMessage and return normally.
 * Highlight and ZoomToService only lock the document and open no transaction.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.VmServiceConnections;
using RenvaLia.ServiceConnections;
using RenvaLia.ServiceConnections.Linking;
using RenvaLia.Utilities;
using RaldaTia.Localization;
using PipeNetworkTools;
using PipeNetworkTools.UI;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using RenvaLia.Alias;

namespace RenvaLia.Services
{
    public class ServiceConnectionService : ServiceConnectionServiceBase, IServiceConnectionService
    {
        /// <summary>
        /// Clears the stored command default for the connection, then removes its drawing objects
        /// branch by branch. The key is a type-specific prefix plus the view model's Id. For
        /// example, an elevation connection with Id 7 clears "ServiceConnElevKey7", and any other
        /// non-custom type uses the "ServiceConnSlopeKey" prefix.
        /// </summary>
        public void DeleteServiceConnection(VmServiceConnectionBase vmServiceConn)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                // The using blocks release in reverse order, so the EraseOverrule lock is held
                // until after the transaction has committed and been disposed.
                using (EraseOverrule.GetLock())
                {
                    using (doc.LockDocument())
                    {
                        using (var tr = doc.TransactionManager.StartTransaction())
                        {
                            if (vmServiceConn is VmServiceConnectionCustom custom)
                            {
                                Utilities.CommandDefault.DeleteCommandDefault("ServiceConnCustomKey" + vmServiceConn.Id.ToString());
                                foreach (var vmBranch in custom.Branches)
                                {
                                    // Custom connections remove their custom parts, while the
                                    // other branch types below remove pipes instead.
                                    vmBranch.DeleteCustomParts();
                                }
                            }
                            else
                            {
                                Utilities.CommandDefault.DeleteCommandDefault((vmServiceConn is VmServiceConnectionElevation ? "ServiceConnElevKey" : "ServiceConnSlopeKey") + vmServiceConn.Id.ToString());
                                foreach (var vmBranch in vmServiceConn.Branches)
                                {
                                    vmBranch.DeletePipes();
                                }
                            }
                            // If Commit is skipped, disposing the transaction rolls back every
                            // erase made above. FlushGraphics then redraws the screen so the
                            // removed objects disappear.
                            tr.Commit();
                            Autodesk.AutoCAD.Internal.Utils.FlushGraphics();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception thrown before Commit leaves the transaction uncommitted, so its
                // changes are undone; the error is only logged.
                Utils.WriteErrorMessage(ex, nameof(DeleteServiceConnection));
            }
        }

        public void Highlight(List<IAcadObjectId> objectIdsToHighlight, bool shouldHighlight)
        {
            // An empty list returns at once without locking the document.
            if (!objectIdsToHighlight.Any()) return;
            // Each adapter id is converted to a native ObjectId before highlighting.
            var oidsToHighlight = new ObjectIdCollection(objectIdsToHighlight.Select(o => o.ToObjectId()).ToArray());
            if (oidsToHighlight == null || oidsToHighlight.Count == 0) return;
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                if (shouldHighlight)
                {
                    GenACADFunctions.HighlightSelectedEntities(oidsToHighlight);
                }
                else
                {
                    GenACADFunctionsAlias.UnHighlightSelectedEntities(oidsToHighlight);
                }
            }
        }

        /// <summary>
        /// Rebuilds the connection from its view model inside a single transaction on the working
        /// database. checkForMain is passed through unchanged to the graph update.
        /// </summary>
        public void UpdateServiceConnection(VmServiceConnectionBase vmServConn, bool checkForMain)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (EraseOverrule.GetLock())
                {
                    using (doc.LockDocument())
                    {
                        // Transaction
                        using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                        {
                            // The graph is extracted from the view model first, and the update is
                            // then applied to it using that same view model.
                            var serviceConnExtraced = vmServConn.ToServiceConnectionGraph();
                            serviceConnExtraced.UpdateServiceConnection(vmServConn, checkForMain);
                            // The view model is saved after the graph update, so the stored data
                            // matches the rebuilt objects.
                            vmServConn.SaveToDatabase();
                            // Save the new object to the database
                            tr.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(UpdateServiceConnection));
            }
            // This call sits outside the try block, so the screen is refreshed even when the
            // update threw.
            Autodesk.AutoCAD.Internal.Utils.FlushGraphics();
        }

        public void ZoomToService(List<IAcadObjectId> objectIds)
        {
            using(Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                // Ids that are not valid are filtered out before zooming, so stale ids are
                // skipped.
                GenACADFunctionsAlias.ZoomToEntities(objectIds.Select(o => o.ToObjectId()).Where(o => o.IsValid()));
            }
        }
    }
}
