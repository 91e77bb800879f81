/*
 * Tracks which service connection each cloned entity came from, then rebuilds service connection
 * records for those clones. AddOverrule registers one CopyOverrule for every entity class,
 * filtered to entities that carry "MelmevexServiceConnections" xdata. During a command, DeepClone
 * exempts each source entity from the erase prompt in EraseOverrule, hooks CommandEnded once, and
 * groups the clone ids by service connection Guid in a static dictionary. ProcessCopy then builds
 * graphs from the clones that are still valid, creates a new view model for each graph and saves
 * them to the drawing. OnCommandEnded clears the exemption list and unhooks itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;

using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;

using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.Civil3D;
using RenvaLia.ServiceConnections.Linking;
using RenvaLia.ServiceConnections.Models;
using RenvaLia.Services;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.ServiceConnections;

namespace RenvaLia.ServiceConnections
{
    public class CopyOverrule : Autodesk.AutoCAD.DatabaseServices.ObjectOverrule
    {
        /// <summary>
        /// Guards against subscribing OnCommandEnded twice: it is set when the handler is attached
        /// and cleared when it detaches.
        /// </summary>
        public static bool HasCommandEvent { get; set; }
        /// <summary>
        /// The single registered instance, which stays null until AddOverrule runs.
        /// </summary>
        private static CopyOverrule CopyRule = null;
        /// <summary>
        /// Keyed by the source service connection Guid, so three cloned entities of one connection
        /// share one CopyData that holds three clone ids.
        /// </summary>
        private static Dictionary<Guid, CopyData> ServiceConnectionsCopies = new Dictionary<Guid, CopyData>();

        public override Autodesk.AutoCAD.DatabaseServices.DBObject DeepClone(Autodesk.AutoCAD.DatabaseServices.DBObject dbObject,
            Autodesk.AutoCAD.DatabaseServices.DBObject ownerObject, Autodesk.AutoCAD.DatabaseServices.IdMapping idMap, bool isPrimary)
        {
            // The base call runs first so ret is the clone, and non-entities return it untouched.
            var ret = base.DeepClone(dbObject, ownerObject, idMap, isPrimary);
            if (!(dbObject is Autodesk.AutoCAD.DatabaseServices.Entity ent)) return ret;
            if (dbObject.ObjectId.IsNull == false)
            {
                // The source id lets EraseOverrule.Erase erase this source without a prompt if the
                // same command erases it afterwards.
                EraseOverrule.DeepClonedObjIds.Add(dbObject.ObjectId);
                AddCommandEndedMonitor();
            }
            using (var trans = dbObject.Database.TransactionManager.StartTransaction())
            {
                // Entities that have no service connection id return their clone without being
                // recorded.
                if (!ent.TryGetServiceConnectionId(out var id, out var isCollection, out var servConnType)) return ret;

                // The first clone of a connection creates its entry, and later clones of the same
                // connection append to it.
                if (!ServiceConnectionsCopies.TryGetValue(id, out var value))
                {
                    value = new CopyData(servConnType);
                    ServiceConnectionsCopies.Add(id, value);
                }
                value.CopiedObjIds.Add(ret.ObjectId);
                trans.Commit();
            }

            return ret;
        }

        private static void AddCommandEndedMonitor()
        {
            if (HasCommandEvent)
            {
                return;
            }

            // Only the active document is hooked, and its lock is held while the handler is
            // attached.
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                doc.CommandEnded += OnCommandEnded;
                HasCommandEvent = true;
            }
        }
        public static void AddOverrule()
        {
            // Repeated calls do nothing; only the first call resets the copy dictionary and
            // registers the overrule.
            if (CopyRule == null)
            {
                ServiceConnectionsCopies = new Dictionary<Guid, CopyData>();
                CopyRule = new CopyOverrule();
                Overrule.AddOverrule(Autodesk.AutoCAD.DatabaseServices.Entity.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Entity)), CopyRule, true);
                // Without global overruling switched on, DeepClone would never be called.
                Overrule.Overruling = true;
                CopyRule.SetXDataFilter("MelmevexServiceConnections");
            }
        }

        internal static void ProcessCopy()
        {
            // When no recorded clone passes IsValid, for example because nothing was cloned, the
            // dictionary is only cleared and no view models are built.
            if (!ServiceConnectionsCopies.Where(x => x.Value.CopiedObjIds.Where(o => o.IsValid()).Any()).Any())
            {
                ServiceConnectionsCopies.Clear();
                return;
            }
            CreateCopies();
        }

        // Apart from ProcessCopy, so that ProcessCopy runs where the view models' WPF types cannot load (no WPF).
        private static void CreateCopies()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;

            using (doc.LockDocument())
            using (var trans = doc.TransactionManager.StartTransaction())
            {
                var civilDoc = CivilApplication.ActiveDocument;
                var partsLists = civilDoc.GetPartsLists();

                // Here this view model only supplies the Settings that GetVmServiceConnection uses
                // to rebuild the source connection.
                VmServiceConnections vmServiceConnections = new VmServiceConnections(new ServiceConnectionService(), new ServiceConnectionsLinkingService(), partsLists);
                var newVmServiceConnections = new List<VmServiceConnectionBase>();

                foreach (var servConnData in ServiceConnectionsCopies)
                {
                    // Clones that no longer pass IsValid are dropped, and a connection left with
                    // none is skipped.
                    var objectIds = servConnData.Value.CopiedObjIds.Where(o => o.IsValid()).ToList();
                    if (objectIds.Count == 0)
                    {
                        continue;
                    }
                    //construct VmSc
                    var vmServiceConnection = Models.MServiceConnectionBase.GetVmServiceConnection(servConnData.Key, servConnData.Value.ServConnType, vmServiceConnections.Settings);
                    // A source connection that cannot be rebuilt produces no copies.
                    if (vmServiceConnection == null)
                    {
                        continue;
                    }
                    //Generate new graphs
                    var graphs = ServiceConnectionsLinkingService.GetGraphsFromObjIds(objectIds, vmServiceConnection.PipeMain.NetworkObjectId.ToObjectId(), vmServiceConnection.SurfaceObjId.ToObjectId());
                    //map new vmsc
                    foreach (var item in graphs)
                    {
                        // Each new connection goes into the lateral network of its source
                        // connection, opened for write inside this transaction.
                        var network = vmServiceConnection.LateralNetworkObjId.ToObjectId().GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Network;
                        var newVmSc = ServiceConnectionsLinkingService.CreateServiceConnection(vmServiceConnection.Setting,
                                                                                           vmServiceConnection.RuleSet,
                                                                                           network,
                                                                                           item,
                                                                                           vmServiceConnection.Template,
                                                                                           vmServiceConnection.SurfaceObjId.ToObjectId());
                        // A graph that CreateServiceConnection cannot turn into a connection is
                        // skipped, and the others are still saved.
                        if (newVmSc == null)
                        {
                            continue;
                        }

                        newVmServiceConnections.Add(newVmSc);
                    }
                }
                //Save to drawing
                ServiceConnectionsLinkingService.SaveVmServiceConnectionsToDrawing(newVmServiceConnections);
                // Committing after the save keeps the saved records in this transaction.
                trans.Commit();
            }
            // The dictionary is cleared only after a successful commit, so the next copy starts
            // empty.
            ServiceConnectionsCopies.Clear();
        }

        private static void OnCommandEnded(object sender, Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
        {
            // Clearing the list at the end of each command keeps a source cloned in one command
            // from bypassing the erase prompt in a later one.
            EraseOverrule.DeepClonedObjIds.Clear();
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                doc.CommandEnded -= OnCommandEnded;
                // With the flag reset, the next DeepClone attaches the handler again.
                HasCommandEvent = false;
            }
        }
    }
}
