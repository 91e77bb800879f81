/*
 * Links drawing objects (lateral pipes or polylines) to mainline pipe networks as service
 * connections, and keeps a record of them in drawing-level long strings. GetServiceConnections
 * first gathers candidate object ids by selection type and drops those already owned by a saved
 * connection. It then builds one graph, splits it, matches each piece to mainline pipes, merges
 * pieces and assigns surface elevations. For each resulting graph, a rule-set template is chosen,
 * the connection is created, and its entities are tagged. Each connection type has an index key
 * holding an XML list of Guids, and each connection is stored under that key followed by its Guid.
 * The remove, move and rule-set methods edit those indexes, mostly inside EraseOverrule.GetLock()
 * and a transaction, logging rather than rethrowing exceptions.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.Civil3D;
using RenvaLia.Extensions.VmServiceConnections;
using RenvaLia.Services;
using RenvaLia.ServiceConnections;
using RenvaLia.ServiceConnections.Linking;
using RenvaLia.ServiceConnections.Models;
using RenvaLia.Utilities;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using SCSettings.Extensions;
using ZalteVia.Services;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using ZalteVia.ViewModels.ServiceConnections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Exception = System.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcadUtils = Autodesk.AutoCAD.Internal.Utils;
using GenPipeToolsAlias = RenvaLia.Alias.GenPipeNetworkFunctionsAlias;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace RenvaLia.Services
{
    /// <summary>
    /// Builds, stores, removes and updates service connections in the active drawing; all drawing
    /// persistence goes through CommandDefault long strings keyed by the constants below.
    /// </summary>
    class ServiceConnectionsLinkingService : ServiceConnectionServiceBase, IServiceConnectionsLinkingService
    {
        /// <summary>
        /// Each of these three constants is used in two ways: as the key of the type's index (an
        /// XML List&lt;Guid&gt;) and as the prefix of each connection's own entry, key +
        /// Guid.ToString().
        /// </summary>
        public const string ServiceConnElevKey = "ServiceConnElevKey";
        public const string ServiceConnSlopeKey = "ServiceConnSlopeKey";
        public const string ServiceConnCustomKey = "ServiceConnCustomKey";

        /// <summary>
        /// Cache of (wall thickness, inner diameter or height) per part size ObjectId, filled
        /// lazily by GetPartSizeDimensions. It is static, so it is shared across instances, and
        /// nothing in this class removes entries.
        /// </summary>
        public static Dictionary<ObjectId, (double, double)> PartSizeDimensions { get; set; }

        /// <summary>
        /// Passes the reference-exclusion flag straight through to the shared pipe network helper.
        /// </summary>
        public List<ACADListItem> GetPipeNetworks(bool excludeReferences)
        {
            return GenPipeToolsAlias.GetPipeNetworkACADListItemsInDwg(excludeReferences);
        }

        public List<ACADListItem> GetTinSurfaces()
        {
            // Surfaces are read from the active Civil 3D document, not from a document passed in.
            CivilDocument civilDoc = CivilApplication.ActiveDocument;

            return civilDoc.GetTinSurfaces();
        }

		/// <summary>
		/// Gets the service connections from the selections made in the linking user control.
		/// </summary>
		/// <param name="linking">The linking.</param>
		/// <param name="errorMessages">The error messages.</param>
		public List<VmServiceConnectionBase> GetServiceConnections(VmServiceConnectionLinking linking, ref List<string> errorMessages)
		{
            List<VmServiceConnectionBase> vmServiceConnections = new List<VmServiceConnectionBase>();
			// A single transaction covers graph building, creation, tagging and saving. Disposing
			// it without Commit, as on the early return below, rolls back anything opened for
			// write.
			using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // The helper adds a specific reason to errorMessages and returns null when nothing
                // can be linked.
                List<ServiceConnectionGraph> graphs = GetServiceConnectionGraphs(linking, ref errorMessages);

                if (graphs == null)
                {
                    // Inserted at index 0 so the general message comes before the specific reason
                    // the helper already appended.
                    errorMessages.Insert(0, UIStringsAlias.WriteMessageNoServiceConnectionsFound);
                    return new List<VmServiceConnectionBase>();
                }

                // The surface is optional; with none selected ObjectId.Null is passed on to rule
                // evaluation and creation.
                ObjectId surfObjId = linking.ServiceConnectionSurface == null ? ObjectId.Null : linking.ServiceConnectionSurface.ObjectId.ToObjectId();

                // Opened for write because this Network object is passed to every creation call,
                // and its ObjectId is used when rules are evaluated.
                Network lateralNetwork = linking.ServiceConnectionNetwork.GetNetwork(OpenMode.ForWrite);

                #region Creating Plan and Profile Objects

                foreach (ServiceConnectionGraph graph in graphs)
                {
                    // The rule set tests each graph against the surface and lateral network and
                    // returns the matching template, or null when none matches.
                    VmTemplateBase template = linking.RuleSet.GetTemplateToApply(graph, surfObjId, lateralNetwork.ObjectId, out TestValues testValues);

                    // Test values are stored on the graph even when no template is found.
                    graph.ConditionTestValues = testValues;

                    // A graph with no matching template is skipped with a message, while the
                    // remaining graphs are still processed.
                    if (template == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageNoTemplateFound);
                        continue;
                    }

                    ObjectId surfaceObjId = linking.ServiceConnectionSurface == null ? ObjectId.Null : surfObjId;
                    VmServiceConnectionBase serviceConnection = CreateServiceConnection(linking.Setting, linking.RuleSet, lateralNetwork, graph, template, surfaceObjId);
                    // Creation returns null when the graph could not produce a connection or its
                    // object ids; such graphs are left out of the result and of the save.
                    if (serviceConnection == null) continue;
                    // The name format is applied before the batch save below.
                    serviceConnection.ApplyNameFormat();
                    vmServiceConnections.Add(serviceConnection);
                }

                // Every connection created in this call is saved once, grouped by type, before the
                // transaction commits.
                SaveVmServiceConnectionsToDrawing(vmServiceConnections);

                trans.Commit();
                AcadUtils.FlushGraphics();
                #endregion Creating Plan and Profile Objects
            }
            AcadUtils.FlushGraphics();

            return vmServiceConnections;
        }

        /// <summary>
        /// Splits the list by runtime type and appends each group to its own index; an empty group
        /// leaves its index unchanged, because SetServiceConnectionsToDrawing returns early on an
        /// empty group.
        /// </summary>
        public static void SaveVmServiceConnectionsToDrawing(List<VmServiceConnectionBase> vmServiceConnections)
        {
            var scCustom = vmServiceConnections.Where(x => x is VmServiceConnectionCustom);
            SetServiceConnectionsToDrawing(ServiceConnCustomKey, scCustom);

            var scSlope = vmServiceConnections.Where(x => x is VmServiceConnectionSlope);
            SetServiceConnectionsToDrawing(ServiceConnSlopeKey, scSlope);

            var scElev = vmServiceConnections.Where(x => x is VmServiceConnectionElevation);
            SetServiceConnectionsToDrawing(ServiceConnElevKey, scElev);
        }

        /// <summary>
        /// createdObjs is passed to the graph for it to fill. objIds comes back from it, and every
        /// entity in it is then tagged with the connection's Guid and template type.
        /// </summary>
        public static VmServiceConnectionBase CreateServiceConnection(VmServiceConnectionsSetting vmSetting, VmRuleSet vmRuleSet, Network lateralNetwork, ServiceConnectionGraph serviceConnectionGraph, VmTemplateBase template, ObjectId surfObjId)
        {
            List<ObjectId> createdObjs = new List<ObjectId>();
            VmServiceConnectionBase serviceConnection = serviceConnectionGraph.CreateServiceConnection(vmSetting, vmRuleSet, template, lateralNetwork, surfObjId, createdObjs, out List<ObjectId> objIds);

            // Null from either output means creation failed; no entities are tagged then.
            if (serviceConnection == null || objIds == null) return null;

            foreach (ObjectId objId in objIds)
            {
                // Ids that do not open as an Entity are skipped, as is every id when the
                // connection has no template.
                Entity ent = objId.GetObject(OpenMode.ForWrite) as Entity;
                if (ent == null || serviceConnection.Template == null) continue;
                ent.SetServiceConnectionId(serviceConnection.Id.ToString(), true, serviceConnection.Template.TemplateType);
            }

            return serviceConnection;
        }

        /// <summary>
        /// Walks the custom, slope and elevation indexes in turn, loads each stored connection and
        /// collects the drawing objects it reports. includeNodes is passed through, and the list is
        /// not de-duplicated.
        /// </summary>
        public static List<ObjectId> GetExistingObjectIds(bool includeNodes)
        {
            List<ObjectId> objIds = new List<ObjectId>();
            GetServiceConnectionsIdsFromDrawing(ServiceConnCustomKey, out List<Guid> servConnCustomIds);
            foreach (Guid id in servConnCustomIds)
            {
                // Null when the per-connection entry is missing or fails to deserialize, so stale
                // index ids are skipped.
                MServiceConnectionCustom mServConn = GetServiceConnectionFromDrawing<MServiceConnectionCustom>(id);
                if (mServConn == null) continue;
                objIds.AddRange(mServConn.GetExisingObjectIds(includeNodes));
            }

            GetServiceConnectionsIdsFromDrawing(ServiceConnSlopeKey, out List<Guid> servConnSlopeIds);
            foreach (Guid id in servConnSlopeIds)
            {
                MServiceConnectionSlope mServConn = GetServiceConnectionFromDrawing<MServiceConnectionSlope>(id);
                if (mServConn == null) continue;
                objIds.AddRange(mServConn.GetExisingObjectIds(includeNodes));
            }

            GetServiceConnectionsIdsFromDrawing(ServiceConnElevKey, out List<Guid> servConnElevIds);
            foreach (Guid id in servConnElevIds)
            {
                MServiceConnectionElevation mServConn = GetServiceConnectionFromDrawing<MServiceConnectionElevation>(id);
                if (mServConn == null) continue;
                objIds.AddRange(mServConn.GetExisingObjectIds(includeNodes));
            }

            return objIds;
        }

        static List<ServiceConnectionGraph> GetServiceConnectionGraphs(VmServiceConnectionLinking linking, ref List<string> errorMessages)
        {
            List<ObjectId> existingObjIds;

            bool isMetric = CivilApplication.ActiveDocument.IsMetric();
            List<ObjectId> objIds = new List<ObjectId>();

            // Network takes every pipe of the chosen lateral network, and AllPlines every polyline
            // on the chosen layer. The two editor-based cases take whatever the editor helpers
            // return. Any other selection type adds nothing and ends at the empty check below.
            switch (linking.SelectionType)
            {
                case SCSettings.Enums.ServiceConnectionSelectionType.Network:
                    Network network = linking.ServiceConnectionNetwork.GetNetwork(OpenMode.ForWrite);
                    List<ObjectId> pipeObjIds = network.GetPipes().Select(p => p.ObjectId).ToList();

                    // Network and AllPlines report their own specific message and return before
                    // the general empty check.
                    if (pipeObjIds.Count == 0)
                    {
                        errorMessages.Add(UIStringsAlias.ServiceConnectionsLinksUserControlErrorNoLateralPipesFound);
                        return null;
                    }

                    objIds.AddRange(pipeObjIds);

                    break;
                case SCSettings.Enums.ServiceConnectionSelectionType.AllPlines:
                    ListItem layer = linking.Layer;
                    Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                    List<ObjectId> plinesInLayer = ed.GetPolylineObjIdsOnLayer(layer.Text);

                    if (plinesInLayer.Count == 0)
                    {
                        errorMessages.Add(UIStringsAlias.ServiceConnectionsLinksUserControlErrorNoPolylinesFound);
                        return null;
                    }

                    objIds.AddRange(plinesInLayer);

                    break;
                case SCSettings.Enums.ServiceConnectionSelectionType.AllDwg:
                    Editor ed2 = Application.DocumentManager.MdiActiveDocument.Editor;
                    objIds.AddRange(ed2.GetPolylines());
                    break;
                case SCSettings.Enums.ServiceConnectionSelectionType.LateralNetwork:
                    Editor ed3 = Application.DocumentManager.MdiActiveDocument.Editor;
                    objIds.AddRange(ed3.GetPipes());
                    break;
            }

            // Reached with no ids when the editor-based cases return nothing or the selection type
            // matched no case.
            if (objIds.Count == 0)
            {
                errorMessages.Add(UIStringsAlias.WriteMessageNoObjectsFound);
                return null;
            }

            // Passing false leaves node objects out of the owned set, so only non-node objects
            // already belonging to a saved connection are removed as candidates.
            existingObjIds = GetExistingObjectIds(false);

            // For example, if pipes P1, P2 and P3 are selected and P2 already belongs to a saved
            // connection, only P1 and P3 go on to graph building.
            objIds = objIds.Where(x => !existingObjIds.Contains(x)).ToList();

            if (objIds.Count == 0)
            {
                errorMessages.Add(UIStringsAlias.WriteMessageNoNewObjectsFound);
                Utils.WriteMessage(UIStringsAlias.WriteMessageNoNewObjectsFound);
                return null;
            }

            // As in GetServiceConnections, a missing surface becomes ObjectId.Null, which
            // GetGraphsFromObjIds turns into a null TinSurface.
            ObjectId surfaceObjectId = linking.ServiceConnectionSurface == null ? ObjectId.Null : linking.ServiceConnectionSurface.ObjectId.ToObjectId();

            List<ServiceConnectionGraph> serviceConnectionGraphs = GetGraphsFromObjIds(objIds, linking.MainlineNetwork.ObjectId.ToObjectId(), surfaceObjectId);

            // Null means the mainline network has no pipes, and an empty list means no subgraph
            // reached a main node.
            if (serviceConnectionGraphs == null || serviceConnectionGraphs.Count == 0)
            {
                errorMessages.Add(UIStringsAlias.WriteMessageNoMainlinePipesFound);
                Utils.WriteMessage(UIStringsAlias.WriteMessageNoObjectsFound);
                return null;
            }

            return serviceConnectionGraphs;
        }

        /// <summary>
        /// Requires an open transaction for the GetObject calls. Returns null when the mainline
        /// network has no pipes. Otherwise it returns only the subgraphs that ProcessMains gave a
        /// main node, after MergeGraphs and elevation assignment.
        /// </summary>
        public static List<ServiceConnectionGraph> GetGraphsFromObjIds(List<ObjectId> objIds, ObjectId mainNetworkObjId, ObjectId tinSurfObjId)
        {
            Network mainNetwork = mainNetworkObjId.GetObject(OpenMode.ForRead) as Network;
            List<Pipe> mainPipes = mainNetwork.GetPipes();

            if (mainPipes.Count == 0)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageNoMainlinePipesFound);
                return null;
            }

            // All ids start in one graph; SplitGraph then breaks it into separate subgraphs that
            // ProcessMains handles one at a time.
            ServiceConnectionGraph graph = new ServiceConnectionGraph(objIds);
            List<ServiceConnectionGraph> graphs = graph.SplitGraph();

            foreach (ServiceConnectionGraph subGraph in graphs)
            {
                subGraph.ProcessMains(mainPipes);
            }

            List<ServiceConnectionGraph> subGraphsNoMainNode = graphs.Where(x => x.MainNodeId == null).ToList();
            List<ServiceConnectionGraph> subGraphsWithMainNode = graphs.Where(x => x.MainNodeId != null).ToList();

            // Only subGraphsWithMainNode is used after this call, so subgraphs without a main node
            // reach the caller only through what MergeGraphs does to that list.
            ServiceConnectionGraph.MergeGraphs(subGraphsWithMainNode, subGraphsNoMainNode, true, out List<Guid> graphIdsWithMerges);

            // When the surface id is not valid, AssignElevations receives null.
            TinSurface tinSurface = ObjectIdExtensions.IsValid(tinSurfObjId) ? tinSurfObjId.GetObject(OpenMode.ForRead) as TinSurface : null;
            foreach (ServiceConnectionGraph subGraph in subGraphsWithMainNode)
            {
                subGraph.AssignElevations(tinSurface);
            }
            return subGraphsWithMainNode;
        }

        /// <summary>
        /// Returns cached dimensions when present. Otherwise it creates a temporary network holding
        /// one pipe of the given family and size, reads that pipe's wall thickness and inner
        /// diameter or height, caches them, and rolls everything back. The first call for a size
        /// pays for the temporary objects, and later calls hit the cache.
        /// </summary>
        public static (double wallThickness, double innerDiameterOrHeight) GetPartSizeDimensions(VmPartsListPartSizeWrapper vmPartSize)
        {
            // The cache is created on first use because the static property starts out null.
            if (PartSizeDimensions == null) PartSizeDimensions = new Dictionary<ObjectId, (double, double)>();
            if (PartSizeDimensions.TryGetValue(vmPartSize.PartSizeId.ToObjectId(), out (double wallThickness, double innerDiameterOrHeight) tuple))
            {
                return tuple;
            }

            using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // A fresh Guid gives the temporary network a name that does not clash with
                // existing networks.
                string guidName = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "");

                Network network = Network.Create(CivilApplication.ActiveDocument, ref guidName).GetObject(OpenMode.ForWrite) as Network;

                if (network == null)
                {
                    // Failure to create the temporary network or pipe throws, rather than caching
                    // or returning zero dimensions.
                    throw new Exception("Could not create temporary network to get part size dimensions.");
                }

                ObjectId pipeId = ObjectId.Null;
                // The segment runs from the origin to (100, 100, 1); only the part family and size
                // matter, since only the pipe's size values are read.
                network.AddLinePipe(vmPartSize.PartFamilyId.ToObjectId(), vmPartSize.PartSizeId.ToObjectId(), new LineSegment3d(new Point3d(), new Point3d(100, 100, 1)), ref pipeId, false);

                Pipe pipe = pipeId.GetObject(OpenMode.ForRead) as Pipe;
                if (pipe == null)
                {
                    throw new Exception("Could not create temporary pipe to get part size dimensions.");
                }

                // The values are copied into the cache before the network is erased and the
                // transaction aborted, so they stay usable after the rollback.
                PartSizeDimensions[vmPartSize.PartSizeId.ToObjectId()] = (pipe.WallThickness, pipe.GetInnerDiameterOrHeight());

                network.Erase(true);
                // Aborting, rather than committing, leaves no temporary network in the drawing.
                trans.Abort();
            }

            return PartSizeDimensions[vmPartSize.PartSizeId.ToObjectId()];
        }

        /// <summary>
        /// Loads stored connections in the order custom, elevation, slope and converts each into a
        /// view model using the given settings.
        /// </summary>
        public List<VmServiceConnectionBase> ReadServiceConnections(VmServiceConnectionsSettings vmSettings)
        {
            List<VmServiceConnectionBase> lstVmServConn = new List<VmServiceConnectionBase>();

            GetServiceConnectionsFromDrawing(ServiceConnCustomKey, out List<MServiceConnectionCustom> mServConns);
            lstVmServConn.AddRange(mServConns.Select(x => x.ToVmServiceConnection(vmSettings)));

            GetServiceConnectionsFromDrawing(ServiceConnElevKey, out List<MServiceConnectionElevation> mServConnsElev);
            lstVmServConn.AddRange(mServConnsElev.Select(x => x.ToVmServiceConnection(vmSettings)));

            GetServiceConnectionsFromDrawing(ServiceConnSlopeKey, out List<MServiceConnectionSlope> mServConnsSlope);
            lstVmServConn.AddRange(mServConnsSlope.Select(x => x.ToVmServiceConnection(vmSettings)));

            return lstVmServConn;
        }

        /// <summary>
        /// Always sets mServConns to a list, which is empty when the index key holds nothing. Ids
        /// whose own entry is missing or unreadable are skipped.
        /// </summary>
        static void GetServiceConnectionsFromDrawing<T>(string key, out List<T> mServConns) where T : MServiceConnectionBase
        {
            mServConns = new List<T>();

            string xml = CommandDefault.ReadDrawingLongString(key, string.Empty);

            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            var servConnIds = xml.FromXML<List<Guid>>();

            foreach (Guid id in servConnIds)
            {
                T mServConn = GetServiceConnectionFromDrawing<T>(id);

                if (mServConn == null) continue;

                mServConns.Add(mServConn);
            }
        }

        /// <summary>
        /// Saves each view model, appends its Guid to the existing index for the key, and writes
        /// the index back once after the loop. For example, an index holding [A] becomes [A, B, C]
        /// after saving B and C.
        /// </summary>
        static void SetServiceConnectionsToDrawing<T>(string key, IEnumerable<T> vmServConns) where T : VmServiceConnectionBase
        {
            // An empty group returns before the index is read or rewritten.
            if (!vmServConns.Any())
            {
                return;
            }

            GetServiceConnectionsIdsFromDrawing(key, out List<Guid> servConnIds);

            foreach (T vmServConn in vmServConns)
            {
                // SaveToDatabase runs before the Guid is added, so an exception here leaves the
                // index unwritten for the whole batch.
                vmServConn.SaveToDatabase();
                servConnIds.Add(vmServConn.Id);
            }

            CommandDefault.WriteDrawingLongString(key, servConnIds.ToXML());
        }

        /// <summary>
        /// The key is chosen from T: custom and elevation have their own keys, and any other type
        /// falls to the slope key. The entry read is key + Guid, so an elevation connection with
        /// Guid g is stored under ServiceConnElevKey followed by g.ToString(). Missing entries and
        /// any exception both yield default(T), which is null for these classes.
        /// </summary>
        public static T GetServiceConnectionFromDrawing<T>(Guid id) where T : MServiceConnectionBase
        {
            try
            {
                string key = typeof(T) == typeof(MServiceConnectionCustom) ? ServiceConnCustomKey :
                             typeof(T) == typeof(MServiceConnectionElevation) ? ServiceConnElevKey :
                             ServiceConnSlopeKey;

                string xml = CommandDefault.ReadDrawingLongString(key + id.ToString(), string.Empty);

                if (string.IsNullOrEmpty(xml))
                {
                    return default(T);
                }

                return xml.FromXML<T>();
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(GetServiceConnectionFromDrawing));
                return default(T);
            }
        }

        /// <summary>
        /// Used for all three index keys despite the out parameter's name. It yields an empty list
        /// when the key holds no text.
        /// </summary>
        public static void GetServiceConnectionsIdsFromDrawing(string key, out List<Guid> servConnCustomIds)
        {
            string xml = CommandDefault.ReadDrawingLongString(key, string.Empty);

            if (string.IsNullOrEmpty(xml))
            {
                servConnCustomIds = new List<Guid>();
                return;
            }

            servConnCustomIds = xml.FromXML<List<Guid>>();
        }

        /// <summary>
        /// Finds every drawing object, nodes included, owned by the given connections. It then
        /// removes the ids from their type's index and entry store and deletes the objects, all
        /// under the erase lock.
        /// </summary>
        public void RemoveServiceConnectionIds(List<(Guid id, SCSettings.Enums.ServiceConnectionType serviceConnectionType)> idsToRemove)
        {
            try
            {
                using (EraseOverrule.GetLock())
                {
                    // Remove service connections from drawing
                    List<ObjectId> objIdsToRemove = idsToRemove.Select(x => MServiceConnectionBase.GetMServiceConnection(
                        x.id, x.serviceConnectionType))
                        .SelectMany(m => m?.GetExisingObjectIds(true) ?? new List<ObjectId>()) // Get existing object ids in drawing by service connection id
                        .Distinct()
                        .ToList();

                    // Handle Custom Service Connections
                    List<Guid> customIdsToRemove = idsToRemove.Where(x => x.serviceConnectionType == SCSettings.Enums.ServiceConnectionType.Custom).Select(x => x.id).ToList();
                    // Each type's index is edited only when ids of that type were given, with an
                    // empty add list.
                    if (customIdsToRemove.Count != 0)
                    {
                        ModifyCustomServiceConnectionIds(ServiceConnCustomKey, customIdsToRemove, new List<Guid>());
                    }

                    // Handle Slope Service Connections
                    List<Guid> slopeIdsToRemove = idsToRemove.Where(x => x.serviceConnectionType == SCSettings.Enums.ServiceConnectionType.Slope).Select(x => x.id).ToList();
                    if (slopeIdsToRemove.Count != 0)
                    {
                        ModifyCustomServiceConnectionIds(ServiceConnSlopeKey, slopeIdsToRemove, new List<Guid>());
                    }

                    // Handle Elevation Service Connections
                    List<Guid> elevIdsToRemove = idsToRemove.Where(x => x.serviceConnectionType == SCSettings.Enums.ServiceConnectionType.Elevation).Select(x => x.id).ToList();
                    if (elevIdsToRemove.Count != 0)
                    {
                        ModifyCustomServiceConnectionIds(ServiceConnElevKey, elevIdsToRemove, new List<Guid>());
                    }

                    // Objects are deleted in a transaction of their own, after the index edits
                    // have been written.
                    using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId objId in objIdsToRemove)
                        {
                            objId.Delete();
                        }
                        trans.Commit();
                        AcadUtils.FlushGraphics();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(RemoveServiceConnectionIds));
            }
        }

        /// <summary>
        /// Used for all three keys despite its name. It removes idsToRemove from the key's index,
        /// appends idsToAdd, writes the index, and deletes the entry key + Guid for every id in
        /// idsToRemove. For example, an index [A, B, C] with remove [B] and add [D] becomes [A, C,
        /// D], and the entry for B is deleted. No entry is written for the added ids.
        /// </summary>
        static void ModifyCustomServiceConnectionIds(string key, List<Guid> idsToRemove, List<Guid> idsToAdd)
        {
            // With nothing to remove or add, the index is neither read nor rewritten.
            if (idsToRemove.Count == 0 && idsToAdd.Count == 0)
            {
                return;
            }

            try
            {
                using (EraseOverrule.GetLock())
                {
                    GetServiceConnectionsIdsFromDrawing(key, out List<Guid> servConnIds);
                    List<Guid> idsToRemoveFinal = servConnIds.Where(x => idsToRemove.Contains(x)).ToList();
                    servConnIds.RemoveAll(x => idsToRemove.Contains(x));

                    // Add the new service connection ids
                    servConnIds.AddRange(idsToAdd);

                    CommandDefault.WriteDrawingLongString(key, servConnIds.ToXML());

                    // This loops over every requested id, including ids that were not in the
                    // index.
                    foreach (Guid id in idsToRemove)
                    {
                        CommandDefault.DeleteCommandDefault(key + id.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(ModifyCustomServiceConnectionIds));
            }
        }

        /// <summary>
        /// Each tuple takes its id out of the fromType index and appends it to the toType index.
        /// For example, (g, Custom, Slope) removes g from the custom index, deletes the custom
        /// entry for g, and adds g to the slope index. The three keys are processed custom, slope,
        /// elevation.
        /// </summary>
        public void MoveServiceConnectionIds(List<(Guid id, SCSettings.Enums.ServiceConnectionType fromType, SCSettings.Enums.ServiceConnectionType toType)> idsToSwap)
        {
            try
            {
                using (EraseOverrule.GetLock())
                {
                    List<Guid> idsFromCustomToOthers = idsToSwap.Where(x => x.fromType == SCSettings.Enums.ServiceConnectionType.Custom).Select(x => x.id).ToList();
                    List<Guid> idsFromOthersToCustom = idsToSwap.Where(x => x.toType == SCSettings.Enums.ServiceConnectionType.Custom).Select(x => x.id).ToList();

                    List<Guid> idsFromSlopeToOthers = idsToSwap.Where(x => x.fromType == SCSettings.Enums.ServiceConnectionType.Slope).Select(x => x.id).ToList();
                    List<Guid> idsFromOthersToSlope = idsToSwap.Where(x => x.toType == SCSettings.Enums.ServiceConnectionType.Slope).Select(x => x.id).ToList();

                    List<Guid> idsFromElevToOthers = idsToSwap.Where(x => x.fromType == SCSettings.Enums.ServiceConnectionType.Elevation).Select(x => x.id).ToList();
                    List<Guid> idsFromOthersToElev = idsToSwap.Where(x => x.toType == SCSettings.Enums.ServiceConnectionType.Elevation).Select(x => x.id).ToList();

                    ModifyCustomServiceConnectionIds(ServiceConnCustomKey, idsFromCustomToOthers, idsFromOthersToCustom);
                    ModifyCustomServiceConnectionIds(ServiceConnSlopeKey, idsFromSlopeToOthers, idsFromOthersToSlope);
                    ModifyCustomServiceConnectionIds(ServiceConnElevKey, idsFromElevToOthers, idsFromOthersToElev);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(MoveServiceConnectionIds));
            }
        }

        public void UpdateMainPipe(VmServiceConnectionBase vmServConn)
        {
            try
            {
                using (EraseOverrule.GetLock())
                {
                    // The user is prompted only when a main pipe exists but its network id is not
                    // valid; with no main pipe the update runs directly.
                    if (vmServConn.PipeMain != null && !vmServConn.PipeMain.NetworkObjectId.IsValid)
                    {
                        Document doc = Application.DocumentManager.MdiActiveDocument;

                        // First check if it is set
                        ObjectId retObjId = PipeNetworkTools.GenSelectionPrompts.PromptPipeStructure(doc, $"{Environment.NewLine}{PromptStringsAlias.PromptSelectMainNetwork} <{PromptStrings.PromptEnterForDialog}>: ", out PromptStatus dialogPromptStatus);

                        // Cancelling or any other non-OK prompt status returns before the update,
                        // leaving the connection unchanged.
                        if (dialogPromptStatus != PromptStatus.OK)
                        {
                            return;
                        }

                        // The picked ObjectId is wrapped in an adapter because PipeMain holds an
                        // IAcadObjectId rather than a raw ObjectId.
                        vmServConn.PipeMain.NetworkObjectId = new ObjectIdAdapter(retObjId);
                    }

                    using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                    {
                        // The update runs inside the transaction so its drawing changes are
                        // committed together and graphics are flushed once.
                        vmServConn.UpdateServiceConnection(true);
                        trans.Commit();
                        AcadUtils.FlushGraphics();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(UpdateMainPipe));
            }
        }

        /// <summary>
        /// Runs the same update as the other overload, without checking or prompting for the main
        /// network.
        /// </summary>
        public void UpdateMainPipe(VmServiceConnectionBase vmServConn, IAcadObjectId networkId)
        {
            try
            {
                using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    using (EraseOverrule.GetLock())
                    {
                        vmServConn.UpdateServiceConnection(true);
                        trans.Commit();
                        AcadUtils.FlushGraphics();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(UpdateMainPipe));
            }
        }

        /// <summary>
        /// Lets the user pick more pipes or polylines and splits them into graphs. These are merged
        /// into graphs rebuilt from the given connections. Only the connections whose graphs
        /// received a merge are updated and saved.
        /// </summary>
        public void AddBranchToServiceConnections(List<VmServiceConnectionBase> vmServConns)
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                string promptMessage = UIStringsAlias.ServiceConnectionsAddBranchPrompt;
                Editor ed = doc.Editor;

                using (Transaction trans = doc.TransactionManager.StartTransaction())
                {
                    using (EraseOverrule.GetLock())
                    {
                        // Get the new pipes
                        List<ObjectId> objIds = ed.GetPipesOrPolylines(promptMessage);

                        // An empty selection returns without committing, so the transaction is
                        // rolled back on dispose.
                        if (objIds.Count == 0)
                        {
                            return;
                        }

                        // Create new service connection graph
                        ServiceConnectionGraph newGraph = new ServiceConnectionGraph(objIds);

                        List<ServiceConnectionGraph> newGraphs = newGraph.SplitGraph();

                        // Get the old graphs
                        var graphsToMerge = new List<(ServiceConnectionGraph graph, VmServiceConnectionBase vmServConn)>();
                        foreach (VmServiceConnectionBase vmServiceConnection in vmServConns)
                        {
                            ServiceConnectionGraph graph = vmServiceConnection.ToServiceConnectionGraph();
                            // A connection that cannot be rebuilt into a graph is left out of the
                            // merge.
                            if (graph == null) continue;
                            graphsToMerge.Add((graph, vmServiceConnection));
                        }

                        // Attempt to merge graphs
                        ServiceConnectionGraph.MergeGraphs(graphsToMerge.Select(x => x.graph).ToList(), newGraphs, false, out List<Guid> graphIdsWithMerges);

                        // With no merges the transaction is disposed uncommitted, so nothing
                        // opened in it is kept.
                        if (graphIdsWithMerges.Count == 0)
                        {
                            Utils.WriteMessage(UIStringsAlias.WriteMessageNoNewBranchesFound);
                            return;
                        }

                        // Add in the extra pipe/ polyline ObjectIDs
                        var graphsToMergeWithMerges = graphsToMerge.Where(x => graphIdsWithMerges.Contains(x.graph.Id)).ToList();
                        foreach (var tuple in graphsToMergeWithMerges)
                        {
                            var graph = tuple.graph;
                            var vmServiceConnection = tuple.vmServConn;
                            // The merged graph pushes its new branches into the view model, which
                            // is then saved to the drawing.
                            graph.UpdateServiceConnection(vmServiceConnection, false);
                            vmServiceConnection.SaveToDatabase();
                        }

                        trans.Commit();
                        AcadUtils.FlushGraphics();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(AddBranchToServiceConnections));
                return;
            }
        }

        /// <summary>
        /// For each selected connection, rebuilds its graph and refreshes branch profile view ids.
        /// It then re-evaluates the connection's own rule set and swaps in a view model for the new
        /// template. Any type changes are collected in idsToSwap and moved between indexes through
        /// the passed service.
        /// </summary>
        public void ApplyRuleSet(ObservableCollection<VmServiceConnectionBase> serviceConnections, List<VmServiceConnectionBase> vmSelectedServConns, IServiceConnectionsLinkingService serviceConnectionsLinkingService)
        {
            try
            {
                using (EraseOverrule.GetLock())
                {
                    using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                    {
                        List<(Guid id, SCSettings.Enums.ServiceConnectionType fromType, SCSettings.Enums.ServiceConnectionType toType)> idsToSwap = new List<(Guid id, SCSettings.Enums.ServiceConnectionType fromType, SCSettings.Enums.ServiceConnectionType toType)>();

                        foreach (VmServiceConnectionBase vmServiceConnection in vmSelectedServConns)
                        {
                            ServiceConnectionGraph graph = vmServiceConnection.ToServiceConnectionGraph();
                            // Connections that cannot be rebuilt into a graph are skipped and not
                            // re-evaluated.
                            if (graph == null) continue;

                            foreach (Branch branch in graph.Branches)
                            {
                                // Profile view ids are read from the drawing for each branch and
                                // merged into the view model branch with the same Id, before the
                                // swap below.
                                branch.GetProfileViewObjIds();

                                var vmBranch = vmServiceConnection.Branches.FirstOrDefault(b => b.Id == branch.Id);

                                if (vmBranch == null)
                                {
                                    continue;
                                }

                                // UnionWith keeps ids already on the view model branch and adds
                                // the newly found ones without duplicates.
                                vmBranch.ProfileViewObjIds.UnionWith(branch.ProfileViewObjIds);
                            }

                            // The connection's own surface and lateral network are used, not the
                            // ones currently selected in the linking control.
                            VmTemplateBase newTemplateBase = vmServiceConnection.RuleSet.GetTemplateToApply(graph,
                                                                                                            vmServiceConnection.SurfaceObjId.ToObjectId(),
                                                                                                            vmServiceConnection.LateralNetworkObjId.ToObjectId(),
                                                                                                            out TestValues testValues);

                            // With no matching template the connection keeps its current template
                            // and type.
                            if (newTemplateBase == null)
                            {
                                continue;
                            }

                            // SwapVmServConn replaces the connection in the observable collection
                            // and appends any id whose type changes to idsToSwap.
                            VmServiceConnectionsLinks.SwapVmServConn(serviceConnections,
                                                                     vmServiceConnection.Setting,
                                                                     vmServiceConnection.RuleSet,
                                                                     newTemplateBase,
                                                                     newTemplateBase.GetTemplateType(),
                                                                     idsToSwap,
                                                                     vmServiceConnection);

                        }

                        // Both paths commit; only the index move is skipped when no connection
                        // changed type.
                        if (idsToSwap.Count == 0) // No swaps found - could be empty ruleset - just return
                        {
                            trans.Commit();
                            AcadUtils.FlushGraphics();
                            return;
                        }

                        // The move runs inside this transaction and erase lock.
                        serviceConnectionsLinkingService.MoveServiceConnectionIds(idsToSwap);

                        trans.Commit();
                        AcadUtils.FlushGraphics();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(ApplyRuleSet));
            }
        }

        /// <summary>
        /// Reapplies the naming format to one connection inside a transaction and the erase lock,
        /// committing without a graphics flush.
        /// </summary>
        public void ApplyNameFormat(VmServiceConnectionBase vmServiceConnection)
        {
            try
            {
                using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    using (EraseOverrule.GetLock())
                    {
                        vmServiceConnection.ApplyNameFormat();
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(ApplyNameFormat));
            }
        }

        /// <summary>
        /// Rebuilds each selected connection's graph and lets it refresh that view model's
        /// conflicts. Connections whose graph cannot be built are skipped.
        /// </summary>
        public void UpdateConflicts(List<VmServiceConnectionBase> vmSelectedServConns)
        {
            try
            {
                using (EraseOverrule.GetLock())
                {
                    using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                    {
                        foreach (VmServiceConnectionBase vmServiceConnection in vmSelectedServConns)
                        {
                            ServiceConnectionGraph graph = vmServiceConnection.ToServiceConnectionGraph();
                            if (graph == null) continue;

                            graph.UpdateConflicts(vmServiceConnection);
                        }
                        trans.Commit();
                        AcadUtils.FlushGraphics();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(UpdateConflicts));
            }
        }

        public void SetServiceConnectionsWindowVisibility(bool isVisible)
        {
            // With no window open, this only writes a debug line.
            if (SelleNorApp.ServiceConnectionsWindow == null)
            {
                Debug.WriteLine("ServiceConnectionsWindow is null.");
                return;
            }

            // Passing false sets Hidden.
            SelleNorApp.ServiceConnectionsWindow.Visibility = isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }
    }
}
