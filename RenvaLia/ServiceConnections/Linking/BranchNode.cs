/*
 * Models one node of a service-connection branch graph: a point that owns a list of links and may
 * be backed by a Civil 3D structure, with pipes hanging off the links. Nodes are rebuilt from
 * stored models through GetBranchNode, which shares node and link instances through two Id-keyed
 * dictionaries so that each node is built once. Most operations walk one branch recursively. Each
 * node adds its Id to a shared visited set, TryGetNextLink picks the first link of that branch
 * with an unvisited end, and the call moves on to that link's opposite node until no such link
 * remains. Along the way the walks measure length and gather links, polyline vertices, cover and
 * conflicts, and they create, move, resize or erase drawing objects. HasMoved ties UpdateNode to
 * CheckStructure, which moves the structure and then clears the flag.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

using RenvaLia.Alias;
using RenvaLia.Extensions;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Utilities;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using ZalteVia.Preview;
using static RenvaLia.Utilities.Utils;

using System;
using System.Collections.Generic;
using System.Linq;
using ObroTia.Alias;
using RenvaLia.ServiceConnections.Models;
using Autodesk.AutoCAD.Colors;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.Civil3D;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts;
using SCSettings.Extensions;

namespace RenvaLia.ServiceConnections.Linking
{
    // ---------------------------------------------------------------------------------------------
    /// <summary>
    ///  Represents a node in a graph structure used for linking
    ///  and managing branch links in a network of nodes.
    /// </summary>

    public class BranchNode
    {
        // -----------------------------------------------------------------------------------------
        #region Constants

        public const double TestDistanceNodes = 0.00005;

        #endregion

        // -----------------------------------------------------------------------------------------
        #region Properties

        // Properties ..............................................................................

        public Guid Id { get; set; }
        /// <summary>
        /// Plan position of the node. CheckStructure compares its X and Y with the structure, and
        /// UpdateNode replaces it. Z is carried through conversions unchanged.
        /// </summary>
        public Point3d Location { get; set; }
        /// <summary>
        /// Structure in the drawing that stands at this node. It stays null until CheckStructure
        /// creates one, after which the pipes of matching links are connected to it.
        /// </summary>
        public ObjectId StructureObjId { get; set; }
        public string StructureName { get; set; }
        /// <summary>
        /// Copied from and to the stored and view models here; no method in this class reads or
        /// changes it.
        /// </summary>
        public double SurfaceElevation { get; set; }
        /// <summary>
        /// Drop across the structure. UpdateOrCreatePipes fetches it from the structure and then
        /// passes it to SetPipeSlope for the pipe leaving this node.
        /// </summary>
        public double StructureElevationDrop { get; set; }
        /// <summary>
        /// Pipe centerline elevation at this node. UpdateOrCreatePipes reads it as the start
        /// elevation of the outgoing pipe and writes the resulting end elevation to the next node,
        /// so values flow down the branch.
        /// </summary>
        public double PipeCenterlineElevation { get; set; }
        public bool IsVertex { get; set; }
        /// <summary>
        /// Set by UpdateNode when the compared location differs in plan by more than
        /// TestDistanceNodes. CheckStructure treats it as a request to move the existing structure
        /// and clears it afterwards.
        /// </summary>
        public bool HasMoved { get; set; }
        /// <summary>
        /// Set together with OriginalSourceLocation when CheckMainForCrossing pulls a link end onto
        /// the main pipe, so the position before the shift is kept.
        /// </summary>
        public bool HasBeenAdjustedForMainNode { get; set; }
        public Point2d OriginalSourceLocation { get; set; }
        /// <summary>
        /// Links touching this node. The same link instance can sit in both end nodes' lists, and
        /// branch walks pick from this list in its order.
        /// </summary>
        public List<BranchLink> Links { get; set; }
        /// <summary>
        /// Filled by CheckConflicts with the conflicts found for this node's structure.
        /// </summary>
        public List<Conflict> Conflicts { get; set; }

        #endregion

        // -----------------------------------------------------------------------------------------
        #region Constructors

        // Constructors ............................................................................
        public BranchNode(Point3d location, bool isVertex)
        {
            StructureName = string.Empty;

            // A fresh random Id means this node matches no stored model. AddCompareNodesAndLinks
            // builds new nodes this way and wires their links itself.
            Id = Guid.NewGuid();
            Conflicts = new List<Conflict>();
            Location = location;
            Links = new List<BranchLink>();
            IsVertex = isVertex;
            HasMoved = false;
            HasBeenAdjustedForMainNode = false;
        }

        /// <summary>
        /// Rebuilds a node from its stored model inside a service connection. Dictionary.Add
        /// further down throws on an Id that is already registered, so reaching this through
        /// GetBranchNode is what keeps it from failing.
        /// </summary>
        public BranchNode(MBranchNode mBranchNode, MServiceConnectionBase mServConnBase, Dictionary<Guid, BranchNode> branchNodesProcessed, Dictionary<Guid, BranchLink> branchLinksProcessed)
        {
            StructureName = string.Empty;

            // Update from mBranchNode
            UpdateMBranchNodeValues(mBranchNode);

            // Links starts empty and is filled only from LinkIds below, so the model's link order
            // sets the order that branch walks use.
            Conflicts = new List<Conflict>();
            Links = new List<BranchLink>();

            // Add to processed nodes
            branchNodesProcessed.Add(Id, this);

            // Do NOT add if 'branchNodesProcessed' contains the key
            // There will then be more than one node with the same location
            // This will cause the structure to be in use multiple times
            // 'GetBranchNode' checks this prior to invoking the constructor

            // Associated links
            foreach (var linkId in mBranchNode.LinkIds)
            {
                // A link already rebuilt earlier in this pass is reused, so both end nodes can
                // hold the same instance. Otherwise the link model is looked up in the service
                // connection and built, with the shared dictionaries passed on.
                if (!branchLinksProcessed.TryGetValue(linkId, out var link))
                {
                    var mLink = mServConnBase.BranchLinks
                        .FirstOrDefault(x => x.Id == linkId);

                    // Ids in LinkIds with no matching link model are dropped, which leaves the
                    // node with fewer links instead of failing.
                    if (mLink == null)
                        continue;

                    link = new BranchLink(mLink, mServConnBase, branchNodesProcessed, branchLinksProcessed);
                }
                // Add link
                Links.Add(link);
            }

            HasMoved = false;
        }

        // ..................................
        public BranchNode(MBranchNode mBranchNode, MCustomPartGraph mCustomPartGraph, Dictionary<Guid, BranchNode> branchNodesProcessed, Dictionary<Guid, BranchLink> branchLinksProcessed)
        {
            // Same rebuild as the service-connection overload, except that link models are looked
            // up in a custom part graph.
            StructureName = string.Empty;

            // Update from mBranchNode
            UpdateMBranchNodeValues(mBranchNode);

            Conflicts = new List<Conflict>();
            Links = new List<BranchLink>();

            // Add to processed nodes
            branchNodesProcessed.Add(Id, this);

            // Do NOT add if 'branchNodesProcessed' contains the key
            // There will then be more than one node with the same location
            // This will cause the structure to be in use multiple times
            // 'GetBranchNode' checks this prior to invoking the constructor

            // Associated links
            foreach (var linkId in mBranchNode.LinkIds)
            {
                if (!branchLinksProcessed.TryGetValue(linkId, out var link))
                {
                    var mLink = mCustomPartGraph.BranchLinks
                        .FirstOrDefault(x => x.Id == linkId);

                    if (mLink == null)
                        continue;

                    link = new BranchLink(mLink, mCustomPartGraph, branchNodesProcessed, branchLinksProcessed);
                }
                // Add link
                Links.Add(link);
            }

            HasMoved = false;
        }

        /// <summary>
        /// Copies scalar values from the stored model. Id comes from the model, which is what lets
        /// GetBranchNode and the processed-node dictionary match the node later.
        /// </summary>
        private void UpdateMBranchNodeValues(MBranchNode mBranchNode)
        {
            Id = mBranchNode.Id;
            Location = new Point3d(mBranchNode.Location.X, mBranchNode.Location.Y, mBranchNode.Location.Z);
            StructureObjId = mBranchNode.StructureHandle.ToObjectId();
            StructureName = mBranchNode.StructureName;
            SurfaceElevation = mBranchNode.SurfaceElevation;
            StructureElevationDrop = mBranchNode.StructureElevationDrop;
            PipeCenterlineElevation = mBranchNode.PipeCenterlineElevation;
            IsVertex = mBranchNode.IsVertex;
            HasBeenAdjustedForMainNode = mBranchNode.HasBeenAdjustedForMainNode;
            // A missing original location becomes the default Point2d, the origin.
            OriginalSourceLocation = mBranchNode.OriginalSourceLocation != null
                ? new Point2d(mBranchNode.OriginalSourceLocation.X, mBranchNode.OriginalSourceLocation.Y)
                : new();
            OriginalSourceLocation = mBranchNode.OriginalSourceLocation != null
                ? new Point2d(mBranchNode.OriginalSourceLocation.X, mBranchNode.OriginalSourceLocation.Y)
                : new();
        }
        #endregion

        // -----------------------------------------------------------------------------------------
        #region "Check" Methods

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "CheckStructure"

        public void CheckStructure(Guid graphId, Network network, VmPartSelect structureSelect, string structureDescription, VmServiceConnectionBase vmServConnCustom)
        {
            // There are two paths. With a valid structure id, the existing structure is swapped to
            // the selected size if that changed; it returns early when HasMoved is false and the
            // structure already sits at Location in plan, and otherwise it is moved. Without a
            // valid id, a new structure is created at Location, named, tagged with graphId and
            // connected to this graph's pipes. HasMoved is cleared only when a path runs to its
            // end.
            if (StructureObjId.IsValid())
            {
                // Structure already exists - check if change is required...

                if (StructureObjId.TryGetForRead() is not Autodesk.Civil.DatabaseServices.Structure structure)
                {
                    // A valid id that no longer opens as a structure only reports the node Id and
                    // leaves the node unchanged.
                    Utils.WriteMessage(UIStringsAlias.WriteMessageStructureNotFound + ": " + Id.ToString());
                    return;
                }
                // Check structure size...
                if (structure.HasPartSizeChanged(structureSelect) && structureSelect.PartFamily != null && structureSelect.PartSize != null)
                {
                    // The swap needs both a family and a size. UpgradeOpen makes the read-opened
                    // structure writable for it.
                    structure.UpgradeOpen();
                    structure.SwapPartFamilyAndSize(structureSelect.PartSize.PartFamilyId.ToObjectId(), structureSelect.PartSize.PartSizeId.ToObjectId());
                }

                // Update StructureName
                StructureName = structure.Name;

                // Check location...
                if ((!HasMoved) && Location.AreXYEqualOrClose(structure.Location))
                    return;

                // Get write access to structure...
                if (StructureObjId.TryGetForWrite() is not Autodesk.Civil.DatabaseServices.Structure structureWrite)
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageStructureNotFound + ": " + Id.ToString());
                    return;
                }

                // If not already done, get and store all the connected pipes...
                var pipeDict = new Dictionary<ObjectId, ConnectorPositionType>();

                // Before moving, each connected pipe is recorded with the end that touches this
                // structure, because the pipes are disconnected and reconnected after the move. A
                // pipe whose start structure is this one is recorded as Start and any other as
                // End. A pipe joined at both ends appears twice in the index range but is kept
                // once, as Start.
                for (var index = 0; index < structureWrite.ConnectedPipesCount; index++)
                {
                    var pipe = structureWrite.get_ConnectedPipe(index).GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Pipe;
                    if (pipe == null)
                    {
                        System.Diagnostics.Debug.WriteLine("Unable to get connected pipe for structure move.");
                        continue;
                    }

                    // Don't add if connected on both ends
                    // and only one key allowed, this allows for that
                    if (pipeDict.ContainsKey(pipe.ObjectId))
                        continue;

                    // Add pipe and set position
                    pipeDict.Add(pipe.ObjectId, pipe.StartStructureId == StructureObjId ? ConnectorPositionType.Start : ConnectorPositionType.End);
                }
                // Move structure...
                structureWrite.Move(structureWrite.Location.ToElev(0), Location.ToElev(0));

                // Ensure description is up to date...
                structureWrite.Description = structureDescription;

                // Reconnect pipes to structure...
                foreach (var kvp in pipeDict)
                {
                    // Both points of the move were flattened to elevation zero, so the translation
                    // is purely in plan and the structure keeps its elevation. Each recorded pipe
                    // is then detached from its recorded end and reattached to the same structure
                    // at that end. A failing reconnection is swallowed and leaves that end
                    // detached.
                    var pipe = kvp.Key.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Pipe;
                    if (pipe == null)
                    {
                        System.Diagnostics.Debug.WriteLine("Unable to get connected pipe for structure move reconnection.");
                        continue;
                    }

                    if (kvp.Value == ConnectorPositionType.Start)
                    {
                        pipe.Disconnect(ConnectorPositionType.Start);
                        try { pipe.ConnectToStructure(ConnectorPositionType.Start, StructureObjId); }
                        catch (Exception) { }
                    }
                    else
                    {
                        pipe.Disconnect(ConnectorPositionType.End);
                        try { pipe.ConnectToStructure(ConnectorPositionType.End, StructureObjId); }
                        catch (Exception) { }
                    }
                }

                // Reset HasMoved
                HasMoved = false;
            }
            else
            {
                // Create new structure... 
                if (network == null)
                {
                    // Creation needs a target network. Without one, only a message naming the node
                    // Id is written and no structure is made.
                    Utils.WriteMessage(UIStringsAlias.WriteMessageNetworkNotFound + ": " + Id.ToString());
                    return;
                }

                if ((structureSelect.PartsList == null) || (structureSelect.PartFamily == null) || structureSelect.PartSize == null)
                {
                    // The parts list, family and size must all be chosen before a structure can be
                    // created.
                    Utils.WriteMessage(UIStringsAlias.TemplatePipeSelectNotSet);
                    return;
                }

                // Get the parts list object id from the network
                var partsListId = network.PartsListId;

                // Set the network's PartsListId to the selected parts list
                network.PartsListId = structureSelect.PartsList.PartsListObjId.ToObjectId();
                // The network's parts list is switched to the selected one only for
                // CreateStructure and set back afterwards. This takes the part from the chosen
                // list while the network keeps its own setting once creation succeeds.
                try
                {
                    StructureObjId = network.CreateStructure(structureSelect, Location);
                    // Return the network's PartsListId to its original value
                    network.PartsListId = partsListId;
                }
                catch (Exception ex)
                {
                    // Structure not created, write message
                    Utils.WriteMessage(UIStringsAlias.WriteMessageStructureNotCreated + ex.Message);
                    // On failure StructureObjId keeps its invalid value, so a later call tries to
                    // create the structure again.
                    return;
                }

                // Get write access to structure...
                if (StructureObjId.TryGetForWrite() is not Autodesk.Civil.DatabaseServices.Structure structure)
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageStructureNotFound + ": " + Id.ToString());
                    return;
                }

                // The name format, service connection id and part info are written only when the
                // structure is first created. The existing-structure path later refreshes only its
                // size and, when it moves, its description.
                structure.ApplyNameFormat(vmServConnCustom);

                // Update StructureName
                StructureName = structure.Name;

                // Set description
                structure.Description = structureDescription;

                // Write ServiceConnectionId
                structure.SetServiceConnectionId(graphId.ToString(), false, structureSelect.Parent.TemplateType);

                // Set Part Info
                structure.WritePartInfo(structureSelect.GetPartInfoString());

                // Connect to pipe(s)...
                var branchLinks = Links.Where(l => l.GraphId == graphId);
                // Only links of this graph are connected. Each pipe is tied at the end nearer in
                // plan to this node, and only if that end has no structure yet. For example, a
                // start 0.2 away and an end 30 away connects the start. Equal distances connect
                // neither end.
                foreach (var link in branchLinks)
                {
                    if (!link.PipeObjId.IsValid() || link.PipeObjId.GetObject(OpenMode.ForRead) is not Pipe pipe)
                    {
                        System.Diagnostics.Debug.WriteLine("Unable to get pipe for structure connection.");
                        continue;
                    }

                    // Determine which end of pipe needs to be connected
                    var distA = pipe.StartPoint.DistanceToHorizontal(Location);
                    var distB = pipe.EndPoint.DistanceToHorizontal(Location);

                    if (distA < distB && !pipe.StartStructureId.IsValid())
                    {
                        pipe.UpgradeOpen();
                        pipe.ConnectToStructure(ConnectorPositionType.Start, StructureObjId);
                    }
                    else if (distA > distB && !pipe.EndStructureId.IsValid())
                    {
                        pipe.UpgradeOpen();
                        pipe.ConnectToStructure(ConnectorPositionType.End, StructureObjId);
                    }
                }

                // Reset HasMoved
                HasMoved = false;
            }
        }

        #endregion

        // ............................
        #region "ResizeStructure"

        public void ResizeStructure()
        {
            // Does nothing for a null id, a non-structure object or a null-structure part type.
            // Otherwise it resizes the structure from the depths of its connected pipes, which is
            // why UpdateOrCreatePipes calls it after the pipe has been created and sloped.
            if (StructureObjId.IsNull)
                return;

            if (StructureObjId.GetObject(OpenMode.ForWrite) is not Autodesk.Civil.DatabaseServices.Structure structure)
                return;

            if (structure.PartType == PartType.StructNull)
                return;

            structure.ResizeByPipeDepths();
        }

        #endregion

        #endregion

        // -----------------------------------------------------------------------------------------
        #region General Methods

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "GetBranchLength"

        public double GetBranchLength(Guid branchId, HashSet<Guid> visitedNodeIds, double currentLength = 0.0)
        {
            // Sums link lengths from this node to the end of the branch, carrying the running
            // total down the recursion. For example, links of 10 and 15 return 25, and a node with
            // no further link returns currentLength as passed. Direction comes from
            // visitedNodeIds: from a node mid-branch, the walk follows the first branch link in
            // Links unless that link's far side is already marked visited.
            visitedNodeIds.Add(Id);

            // Not able to use the common link iterator, Length needs to be summed

            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
                return currentLength;

            // Unable to use the common node iterator
            // Length has to be added in BranchLink handling
            return link.GetOppositeNode(this).GetBranchLength(branchId, visitedNodeIds, currentLength + link.Length);
        }

        #endregion

        // ............................
        #region "UpdateOrCreatePipes"            

        public void UpdateOrCreatePipes(Guid graphId, Guid branchId, VmPartSelect structureSelectEnd, VmPartSelect structureSelectIntermediate, VmPartSelect pipeSelect,
            Network lateralNetwork, double slope, HashSet<Guid> visitedNodeIds, BranchNode endBranchNode, string pipeDescription, VmServiceConnectionBase vmServConnCustom)
        {
            // Handles one link per call and then recurses from the far node. Each call ensures the
            // far end's structure, sets drops, creates or updates the pipe, slopes it from this
            // node's centerline elevation and resizes both structures. This node's own structure
            // is not checked here, only the far end's, so on the first call the starting node
            // keeps whatever structure it already has.
            visitedNodeIds.Add(Id);

            // Unable to use standard iterator, done at the end

            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
                return;

            // Go forward to the next node to set structure elevation drop
            var nodeForward = link.GetOppositeNode(this);
            // Marking the far node visited first makes HasUnvisitedBranchLinks below ignore the
            // link just taken, so it only reports links that lead further along the branch.
            visitedNodeIds.Add(nodeForward.Id);

            // If the far node continues the branch, or no end node is given, the far node gets an
            // intermediate structure. Otherwise the branch ends here: endBranchNode receives the
            // end structure instead, and the pipe is connected to it.
            var checkStructureAfter = nodeForward.HasUnvisitedBranchLinks(visitedNodeIds, branchId);
            if (checkStructureAfter || (endBranchNode == null))
            {
                // End node is forward ...
                nodeForward.CheckStructure(graphId, lateralNetwork, structureSelectIntermediate, UIStringsAlias.BranchId + ": " + branchId.ToString(), vmServConnCustom);
                nodeForward.StructureElevationDrop = SlopeAcrossPipesAlias.GetStructureDrop(PipeNetworkTools.PipeNetworkToolsCommands.appDataObject.appData, false, nodeForward.StructureObjId);
            }
            else
            {
                // End node is the indicated end node...
                endBranchNode.CheckStructure(graphId, lateralNetwork, structureSelectEnd, UIStringsAlias.BranchId + ": " + branchId.ToString(), vmServConnCustom);
                endBranchNode.StructureElevationDrop = SlopeAcrossPipesAlias.GetStructureDrop(PipeNetworkTools.PipeNetworkToolsCommands.appDataObject.appData, false, endBranchNode.StructureObjId);
            }

            // This node's drop is fetched after the far structure is ensured and before
            // SetPipeSlope, which uses it for the pipe leaving this node.
            StructureElevationDrop = SlopeAcrossPipesAlias.GetStructureDrop(PipeNetworkTools.PipeNetworkToolsCommands.appDataObject.appData, false, StructureObjId);

            // Ensure pipe is updated or created...
            var checkStructureEnd = checkStructureAfter ? nodeForward.StructureObjId : endBranchNode?.StructureObjId ?? nodeForward.StructureObjId;
            // The pipe's end structure follows the same choice as above. It is the far node while
            // the branch continues, otherwise endBranchNode, falling back to the far node when
            // none is given.
            link.CheckPipe(lateralNetwork, pipeSelect, Id, checkStructureEnd, pipeDescription, vmServConnCustom);

            // Update Pipe slope from the current branch node along the chain...
            if (link.PipeObjId.TryGetForWrite() is Autodesk.Civil.DatabaseServices.Pipe pipe)
            {
                // Slope arrives in percent and is passed on as a ratio, so 2.0 becomes 0.02. The
                // returned pipe end elevation is stored on the far node, so the next call starts
                // its pipe from there.
                SlopeAcrossPipesAlias.SetPipeSlope(pipe, Location.ToPoint2d(), slope / 100.0, Settings.Enums.AlignMode.SlopeByCenterline, PipeCenterlineElevation, StructureElevationDrop,
                    out double pipeEndCenterlineElevation);
                nodeForward.PipeCenterlineElevation = pipeEndCenterlineElevation;
            }

            // ResizeStructure ...
            ResizeStructure();
            // Resizing comes after the pipe exists and has been sloped, because it depends on pipe
            // depths. The structure resized at the far end is the same one checked above.
            if (checkStructureAfter || (endBranchNode == null))
            {
                nodeForward.ResizeStructure();
            }
            else
            {
                endBranchNode.ResizeStructure();
            }

            // Get the next branch node and process...
            nodeForward.UpdateOrCreatePipes(graphId, branchId, structureSelectEnd, structureSelectIntermediate, pipeSelect, lateralNetwork, slope,
                visitedNodeIds, endBranchNode, pipeDescription, vmServConnCustom);
        }

        #endregion

        // ............................
        #region "TryGetNextLink / HasUnvisitedBranchLinks", "TryGetBranchNodeAtStation"

        public bool TryGetNextLink(Guid branchId, HashSet<Guid> visitedNodeIds, out BranchLink nextLink)
        {
            // A link qualifies when it carries branchId and at least one of its ends is unvisited.
            // Walks add their own Id before calling, so this normally means the far end is new,
            // which keeps the walk from going back. The first qualifying link in Links order is
            // returned, so a node with two forward links on one branch always follows the earlier
            // one.
            if (Links.Count == 0)
            {
                nextLink = null;
                return false;
            }

            // Find the next unprocessed link that is part of the same branch
            IEnumerable<BranchLink> availableLinks = Links.Where(x => x.BranchId == branchId
                && (!visitedNodeIds.Contains(x.NodeA.Id) || !visitedNodeIds.Contains(x.NodeB.Id)));

            // If no links are available, return
            // (this occurs each time we reach the end of a branch OR the
            // node only has one link, which indicates a terminal node or
            // a node whose other links are created in another branch)
            if (!availableLinks.Any())
            {
                nextLink = null;
                return false;
            }

            nextLink = availableLinks.First();
            return true;
        }

        // ..................................
        public bool HasUnvisitedBranchLinks(HashSet<Guid> visitedNodeIds, Guid branchId)
        {
            // True when any link of the branch still has an unvisited end. UpdateOrCreatePipes
            // uses it to tell an intermediate node from the last one.
            var branchLinks = Links.Where(l => l.BranchId == branchId).ToList();
            return branchLinks.Any(link => link.HasUnvisitedNodes(visitedNodeIds));
        }

        // ..................................
        public bool TryGetBranchNodeAtStation(HashSet<Guid> visitedNodeIds, Guid branchId, double station, double testStation, out BranchNode branchNode,
            out BranchLink linkToSplit, out double startLength, out double endLength)
        {
            // Walks the branch, adding each link's length to testStation until the target station
            // is reached. Example from testStation 0 over links of 10 and 15: station 25 matches
            // the end of the second link within TestDistanceNodes and returns that far node with
            // true. Station 18 falls inside the second link and returns false with linkToSplit
            // set, startLength 8 and endLength 7.
            visitedNodeIds.Add(Id);

            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
            {
                // Past the end of the branch, both outputs are null and the lengths are NaN.
                // Callers can tell this apart from a split because linkToSplit is null.
                linkToSplit = null;
                branchNode = null;
                startLength = double.NaN;
                endLength = double.NaN;
                return false;
            }

            testStation += link.Length;

            // The match test runs before the range test, so a station at a node is reported as
            // that node and not as a split with a zero-length part.
            if (station.IsClose(testStation, TestDistanceNodes))
            {
                linkToSplit = link;
                branchNode = link.GetOppositeNode(this);
                startLength = double.NaN;
                endLength = double.NaN;
                return true;
            }

            if (station.IsLessThanOrEqual(testStation, TestDistanceNodes))
            {
                linkToSplit = link;
                branchNode = null;
                // testStationStart is the station at this node, so startLength and endLength
                // divide the link at the requested station and sum to link.Length.
                var testStationStart = testStation - link.Length;
                startLength = station - testStationStart;
                endLength = testStation - station;
                return false;
            }

            return link.GetOppositeNode(this).TryGetBranchNodeAtStation(visitedNodeIds, branchId, station, testStation, out branchNode, out linkToSplit, out startLength, out endLength);
        }

        // ..................................
        public BranchNode GetLastBranchNode(HashSet<Guid> visitedNodeIds, Guid branchId)
        {
            // Follows the branch to its end and returns the node that has no further link of
            // branchId with an unvisited end. A node that has none returns itself.
            visitedNodeIds.Add(Id);

            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
                return this;

            return link.GetOppositeNode(this).GetLastBranchNode(visitedNodeIds, branchId);
        }

        #endregion

        // ............................
        #region "GetLinksBetweenNodes"

        public void GetLinksBetweenNodes(HashSet<Guid> visitedNodeIds, Guid branchId, BranchNode startNode, bool foundStartNode, BranchNode endNode, bool foundEndNode, List<BranchLink> links)
        {
            // Collects the links between startNode and endNode in walking order. A found flag is
            // set when the next node is startNode or endNode, and links are added from then on,
            // including the one that reaches the first flagged node. The walk stops once both are
            // flagged. Starting at startNode N1 with foundStartNode true, over N1, N2 and N3 with
            // N3 as endNode, gives N1-N2 and N2-N3.
            if (foundStartNode && foundEndNode)
                return;

            visitedNodeIds.Add(Id);

            // Check if we've found the start or end node
            if (!foundEndNode && ReferenceEquals(endNode, this) && foundStartNode)
                return;

            // We already have the start node, if this
            // is the end node, then we've have found it
            if (!foundStartNode && ReferenceEquals(startNode, this) && foundEndNode)
            {
                // Reached when this node is startNode while only the end has been flagged. The
                // links, gathered from the end side, are reversed in place.
                links.Reverse();
                return;
            }

            // Get the next link
            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
                return;

            // Get the opposite side of link
            var nextNode = link.GetOppositeNode(this);
            if (ReferenceEquals(startNode, nextNode))
                foundStartNode = true;

            if (ReferenceEquals(endNode, nextNode))
                foundEndNode = true;

            // Add link once we have started processing
            if (foundStartNode || foundEndNode)
                links.Add(link);

            // Continue to next node
            nextNode.GetLinksBetweenNodes(visitedNodeIds, branchId, startNode, foundStartNode, endNode, foundEndNode, links);
        }

        #endregion

        // ............................
        #region "GetPolylineLocations"

        public void GetPolylineLocations(HashSet<Guid> visitedNodeIds, Guid branchId, List<(Point2d Location, double Bulge)> locations, Point3d lastLocation)
        {
            // Each node adds its own plan location with the bulge of the link leaving it, giving
            // vertex and bulge pairs in walking order for a polyline. A bulge is held for the
            // A-to-B direction, so walking a link from B to A negates it: a link with bulge 0.5
            // walked from its B end yields -0.5.
            visitedNodeIds.Add(Id);

            // Prepare Node location and bulge (if required)
            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
            {
                // The last vertex has no following segment, so its bulge is 0, and lastLocation is
                // added in its place.
                locations.Add((lastLocation.ToPoint2d(), 0.0));
                return;
            }

            // Go forward to the next node
            var nodeForward = link.GetOppositeNode(this);

            // If forward progression, bulge then the bulge is the opposite of the current link direction
            double bulge = ReferenceEquals(nodeForward, link.NodeB) ? link.Bulge : -1.0 * link.Bulge;

            // Add the current location to the list as we're traveling from node to node
            // NOTE: we must do it this way, as we need the bulge at the start of the link
            locations.Add((Location.ToPoint2d(), bulge));

            // Continue with the next node
            nodeForward.GetPolylineLocations(visitedNodeIds, branchId, locations, nodeForward.Location);
        }

        #endregion

        // ............................
        #region "GetBranchLinks"

        public void GetBranchLinks(HashSet<Guid> visitedNodeIds, Guid branchId, List<BranchLink> branchLinks)
        {
            // Add the node to the list of processed nodes
            visitedNodeIds.Add(Id);

            // Appends each link in walking order until the branch ends. The list is not cleared,
            // so the caller passes an empty one to get only this branch.
            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
                return;

            branchLinks.Add(link);

            // Iterate to the next node
            BranchNode nextNode = link.GetOppositeNode(this);
            nextNode.GetBranchLinks(visitedNodeIds, branchId, branchLinks);
        }

        #endregion

        // ............................
        #region "GetBranchConflicts"

        public void GetBranchConflicts(HashSet<Guid> visitedNodeIds, Guid branchId, List<Conflict> conflicts, VmConflictParameters conflictParams, 
            ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds)
        {
            visitedNodeIds.Add(Id);

            // Each link refreshes its conflicts before they are appended. The same
            // visitedConflictObjIds list is passed to every link's check, so ids recorded by
            // earlier links are seen by later ones.
            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
                return;

            link.CheckConflicts(conflictParams, mainPipeObjId, visitedConflictObjIds);
            conflicts.AddRange(link.Conflicts);

            // Go forward to the next node
            BranchNode nodeForward = link.GetOppositeNode(this);
            nodeForward.GetBranchConflicts(visitedNodeIds, branchId, conflicts, conflictParams, mainPipeObjId, visitedConflictObjIds);
        }

        #endregion

        // ............................
        #region "AdjustBranchIds"  

        public void AdjustBranchIds(HashSet<Guid> visitedNodeIds, Guid oldBranchId, Guid newBranchId)
        {
            // Moves a branch onto a new id, link by link. Each link is still found under
            // oldBranchId because it is renamed only after being chosen, and the walk then
            // continues from its far node.
            visitedNodeIds.Add(Id);

            // Unable to use iterator as BranchId is altered

            if (!TryGetNextLink(oldBranchId, visitedNodeIds, out BranchLink link) || link == null)
                return;

            link.BranchId = newBranchId;

            // Follow the other link...
            var nodeForward = link.GetOppositeNode(this);
            nodeForward.AdjustBranchIds(visitedNodeIds, oldBranchId, newBranchId);
        }

        #endregion

        // ............................
        #region "UpdateMinMaxCoverBySlope"

        public void UpdateMinMaxCoverBySlope(HashSet<Guid> visitedNodeIds, Guid branchId, double startTopElev, double slope,
            ref double minCover, ref double maxCover, List<ValueTuple<Curve3d, Curve3d, Polyline>> pipeCurves, double pipeHeight,
            Autodesk.Civil.DatabaseServices.TinSurface tinSurface)
        {
            // NOTE: startTopElev is the elevation at the top of the start structure
            //       buildup and rim are part of the structure and are included in
            //       the surace level checks

            visitedNodeIds.Add(Id);

            // For each link, cover is read from the link and folded into the running minimum and
            // maximum. A pair of 3D curves is also built for crossing checks: a top line rising by
            // slope from startTopElev, and a pipe line pipeHeight below it, both passing through
            // the link midpoint.
            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
                return;

            link.GetMinMaxCover(startTopElev, slope, tinSurface, out double linkMinCover, out double linkMaxCover);

            // Add pipe curve for crossings detection
            Point3d locationA = ReferenceEquals(link.NodeA, this) ? link.NodeA.Location : link.NodeB.Location;
            // locationA is this node's end and locationB the far end, so the curves run in walking
            // direction whichever end of the link this node is.
            Point3d locationB = ReferenceEquals(link.NodeA, this) ? link.NodeB.Location : link.NodeA.Location;
            // Elevations apply slope as a ratio to plan length from startTopElev. With
            // startTopElev 100, length 20 and slope -0.02, the far end is 99.6 and the midpoint
            // 99.8. With pipeHeight 0.3, the pipe points are 99.7, 99.5 and 99.3.
            double elevationB = startTopElev + (link.Length * slope);

            Point3d surfacePointStart = locationA.ToElev(startTopElev);
            Point3d surfacePointEnd = locationB.ToElev(elevationB);

            Point3d pipePointStart = locationA.ToElev(startTopElev - pipeHeight);
            Point3d pipePointEnd = locationB.ToElev(elevationB - pipeHeight);

            Point3d surfacePointMid = link.MidPoint.ToPoint3d(startTopElev + ((link.Length / 2.0) * slope));
            Point3d pipePointMid = surfacePointMid.ToElev(surfacePointMid.Z - pipeHeight);

            // Upper curve for the pipe
            Curve3d curveSurface = Utils.GetCurve3d(surfacePointStart, surfacePointMid, surfacePointEnd, 1e-9);

            // Lower curve for the pipe
            Curve3d curvePipe = Utils.GetCurve3d(pipePointStart, pipePointMid, pipePointEnd, 1e-9);

            // A link whose curves can't be built is left out of pipeCurves, but its cover still
            // counts.
            if ((curveSurface != null) && (curvePipe != null))
            {
                pipeCurves.Add((curveSurface, curvePipe, link.GetPolyline(false)));
            }

            // The starting values set the limits, because each link can only lower minCover or
            // raise maxCover.
            if (linkMinCover < minCover)
                minCover = linkMinCover;

            if (linkMaxCover > maxCover)
                maxCover = linkMaxCover;

            // Iterate to the next node
            var linkOppNode = link.GetOppositeNode(this);
            linkOppNode.UpdateMinMaxCoverBySlope(visitedNodeIds, branchId, startTopElev, slope, ref minCover, ref maxCover, pipeCurves, pipeHeight, tinSurface);
        }
        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "IEnumerable routines"

        public static BranchNode GetBranchNode(MBranchNode mBranchNode, MServiceConnectionBase mServConnBase, Dictionary<Guid, BranchNode> branchNodesProcessed, Dictionary<Guid, BranchLink> branchLinksProcessed)
        {
            // Returns the node already built for this model Id, or builds it. The constructor
            // registers itself before creating its links, so a second request for the same Id
            // during that work gets the instance under construction and no duplicate is made.
            if (branchNodesProcessed.TryGetValue(mBranchNode.Id, out var node))
                return node;

            return new BranchNode(mBranchNode, mServConnBase, branchNodesProcessed, branchLinksProcessed);
        }

        /// <summary>
        /// Same lookup for nodes stored in a custom part graph.
        /// </summary>
        public static BranchNode GetBranchNode(MBranchNode mBranchNode, MCustomPartGraph mCustomPartGraph, Dictionary<Guid, BranchNode> branchNodesProcessed, Dictionary<Guid, BranchLink> branchLinksProcessed)
        {
            if (branchNodesProcessed.TryGetValue(mBranchNode.Id, out var node))
                return node;

            return new BranchNode(mBranchNode, mCustomPartGraph, branchNodesProcessed, branchLinksProcessed);
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "DeleteStructure"

        public void DeleteStructure()
        {
            // Erases the drawing structure only; StructureObjId is left as it was.
            if (!StructureObjId.IsValid())
                return;

            var obj = StructureObjId.GetObject(OpenMode.ForWrite);
            if (obj == null)
                return;

            obj.Erase();
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "DeleteBranch"

        public void DeleteBranch(Guid branchId, Dictionary<Guid, bool> visitedNodes)
        {
            // Removes every link of branchId from this node's list and recurses into each far
            // node, which removes its own reference when it lists the same link. visitedNodes
            // records each finished node with true when it has no links left.
            if (visitedNodes.ContainsKey(Id))
                return;

            for (int i = 0; i < Links.Count; i++)
            {
                BranchLink link = Links[i];

                if (link.BranchId != branchId)
                    continue;

                // i is stepped back after the removal so the next link, now at the same index, is
                // not skipped.
                Links.Remove(link);
                i--;
                link.GetOppositeNode(this).DeleteBranch(branchId, visitedNodes);
            }

            // A node that keeps a link of another branch records false.
            visitedNodes[Id] = (Links.Count == 0);
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "DeleteLinks"                

        internal void DeleteLinks(HashSet<Guid> vistedNodeIds)
        {
            // For every link of this node, the pipe is deleted and each end structure is erased
            // once, using the shared set so a node reached through several links is not erased
            // twice. Only this node's Links list is then cleared.
            foreach (var link in Links)
            {
                link.DeletePipe();

                // Node A
                if (vistedNodeIds.Contains(link.NodeA.Id) == false)
                {
                    vistedNodeIds.Add(link.NodeA.Id);
                    link.NodeA.DeleteStructure();
                }

                // Node B
                if (vistedNodeIds.Contains(link.NodeB.Id) == false)
                {
                    vistedNodeIds.Add(link.NodeB.Id);
                    link.NodeB.DeleteStructure();
                }
            }

            Links.Clear();
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "CheckLinks"            

        public void CheckLinks()
        {
            // Removes links whose curve no longer passes through this node: the closest point on
            // the curve, not extended, must lie within 1e-6 of Location in plan. Links without a
            // valid or readable curve are kept.
            var linksToRemove = new List<BranchLink>();

            // Loop over links to determine if:
            // A) Node lies along the curve
            //     No change required
            // B) Node does not lie along the curve
            //     This link now has a vertex, return modified curve
            foreach (var link in Links)
            {
                if (!link.CurveObjId.IsValid())
                    continue;

                // A) Node lies along the curve...
                var curve = link.CurveObjId.GetObject(OpenMode.ForRead) as Curve;
                if (curve == null)
                {
                    System.Diagnostics.Debug.WriteLine("Unable to get link curve for node link check.");
                    continue;
                }

                var closestPoint = curve.GetClosestPointTo(Location, false);
                var dist = closestPoint.ToPoint2d().GetDistanceTo(Location.ToPoint2d());
                if (dist.IsClose(0.0, 1e-6))
                    continue;

                // B) Node does not lie along the curve, remove the link...
                linksToRemove.Add(link);

                // We don't need to mark any pipe connections as deleted
                // This will be handled by CheckLinkVerticesAndEntities
            }

            // Remove any links that are no longer connected...
            Links.RemoveAll(x => linksToRemove.Contains(x));
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "CheckMainForCrossing"

        public void CheckMainForCrossing(Autodesk.Civil.DatabaseServices.Pipe mainPipe)
        {
            // Makes the first link of this node reach the main pipe in plan. If its polyline
            // already meets the pipe, nothing changes; otherwise the polyline is extended and the
            // matching link end and node are moved onto the extension. The node needs at least one
            // link, since First throws on an empty list.
            if (mainPipe == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageMainPipeNodeNotFound);
                return;
            }

            var link = Links.First();
            link.WriteDebugString("CheckMainForCrossing");

            using var polyline = link.GetPolyline(Utils.DebugDrawPolyline);

            Point3dCollection intPts = new Point3dCollection();
            nint entSelf = 0;
            // Both marker arguments are zero, so whole entities are intersected, and
            // OnBothOperands keeps only points lying on both the pipe and the link polyline.
            mainPipe.IntersectWith(polyline, Intersect.OnBothOperands, intPts, entSelf, entSelf);
            if (intPts.Count == 0)
            {
                // Get the curve extended by a ratio of the end section
                using var mainPipePolyline = mainPipe.GetPolyline();
                // TryExtendPolyline reports through isStart which end it extended. Without a
                // result, only a message is written and the link stays as it was.
                if (!polyline.TryExtendPolyline(mainPipePolyline, out bool isStart))
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToExtendPipeToMainPipe);
                    return;
                }

                polyline.Extend(isStart, 0.01);

                // Update start link bulge
                link.Bulge = polyline.GetBulgeAt(0);

                // Extend link to main pipe (by altering node locations)
                if (isStart)
                {
                    // The node's old plan position is saved in OriginalSourceLocation before it is
                    // overwritten, and the flag marks that it was shifted to meet the main pipe.
                    link.LocationA = polyline.StartPoint.ToPoint2d();
                    link.NodeA.OriginalSourceLocation = link.NodeA.Location.ToPoint2d();
                    link.NodeA.HasBeenAdjustedForMainNode = true;
                    link.NodeA.Location = Location = polyline.StartPoint;
                }
                else
                {
                    // Same update at the B end, where only NodeB's location changes.
                    link.LocationB = polyline.EndPoint.ToPoint2d();
                    link.NodeB.OriginalSourceLocation = link.NodeB.Location.ToPoint2d();
                    link.NodeB.HasBeenAdjustedForMainNode = true;
                    link.NodeB.Location = polyline.EndPoint;
                }
            }
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "CompareAndUpdateNetwork"

        public void UpdateNode(HashSet<Guid> visitedNodeIds, HashSet<Guid> visitedCompareNodeIds, Guid graphId, Guid branchId, BranchNode compareNode, Guid compareBranchId, List<BranchNode> graphNodesToAdd)
        {
            // Walks this branch and a compare branch in step, one link of each per call. A node
            // takes the compare location when it differs in plan by more than TestDistanceNodes
            // and is flagged HasMoved, and each link merges data from its compare link. Whichever
            // branch ends first decides the tail: a shorter own branch gets new nodes for the rest
            // of the compare branch, and a shorter compare branch leads to trimming.
            visitedNodeIds.Add(Id);
            visitedCompareNodeIds.Add(compareNode.Id);

            // For example, a node at (10, 5) compared with (10, 5.001) moves and is flagged, while
            // a difference of 0.00001 keeps the location.
            if (!Location.IsCloseXY(compareNode.Location, TestDistanceNodes))
            {
                Location = compareNode.Location;

                HasMoved = true;
            }

            if (!TryGetNextLink(branchId, visitedNodeIds, out BranchLink link) || link == null)
            {
                // Add the remaining compare nodes and links
                AddCompareNodesAndLinks(visitedCompareNodeIds, graphId, branchId, compareNode, compareBranchId, graphNodesToAdd);
                return;
            }

            if (!compareNode.TryGetNextLink(compareBranchId, visitedCompareNodeIds, out BranchLink compareLink) || compareLink == null)
            {
                // Prune remaining nodes and links
                var nodeForwardNested = link.GetOppositeNode(this);
                visitedNodeIds.Add(nodeForwardNested.Id);

                TrimBranch(visitedNodeIds, branchId);
                return;
            }

            // MergeLink runs only when both branches continue, pairing links in walking order, so
            // the k-th link of one branch is merged with the k-th link of the other.
            link.MergeLink(compareLink);

            var compareNodeForward = compareLink.GetOppositeNode(compareNode);

            // Go forward to the next node
            var nodeForward = link.GetOppositeNode(this);
            nodeForward.UpdateNode(visitedNodeIds, visitedCompareNodeIds, graphId, branchId, compareNodeForward, compareBranchId, graphNodesToAdd);
        }

        // - -
        private void TrimBranch(HashSet<Guid> visitedNodeIds, Guid branchId)
        {
            while (TryGetNextLink(branchId, visitedNodeIds, out BranchLink link))
            {
                var linkOppNode = link?.GetOppositeNode(this);
            }
        }

        // - -
        private void AddCompareNodesAndLinks(HashSet<Guid> visitedCompareNodeIds, Guid graphId, Guid branchId, BranchNode compareNode, Guid compareBranchId, List<BranchNode> graphNodesToAdd)
        {
            // Copies the rest of the compare branch onto this branch as new nodes. For compare
            // nodes C1 and C2 beyond compareNode, it makes N1 and N2 with links this-N1 and N1-N2;
            // each link is added to both of its ends and each new node to graphNodesToAdd. New
            // nodes get fresh Ids and no structure, and each link is built from its compare link
            // with this graph and branch id.
            BranchNode currentNode = this;
            while (compareNode.TryGetNextLink(compareBranchId, visitedCompareNodeIds, out BranchLink compareLink) && compareLink != null)
            {
                BranchNode nodeForward = compareLink.GetOppositeNode(compareNode);
                visitedCompareNodeIds.Add(nodeForward.Id);

                // Copy new nodes and link to graphNodesToAdd
                BranchNode branchNodeNew = new(nodeForward.Location, nodeForward.IsVertex);
                graphNodesToAdd.Add(branchNodeNew);

                // The link gets the current node as one end, and the new node as the other.
                BranchLink branchLinkNew = new(graphId, branchId, compareLink, currentNode, branchNodeNew);
                branchNodeNew.Links.Add(branchLinkNew);
                currentNode.Links.Add(branchLinkNew);

                compareNode = nodeForward;
                currentNode = branchNodeNew;
            }
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "GetVmPoint2dStationElevation"            

        public VmPoint2d GetVmPoint2dStationElevation(Polyline branchPolyline)
        {
            // Finds the node's closest point on the branch polyline and pairs the distance along
            // the polyline to that point with the pipe centerline elevation, giving a station and
            // elevation pair.
            var pointOnBranchPolyline = branchPolyline.GetClosestPointToProjected(Location);
            var station = branchPolyline.GetDistAtPoint(pointOnBranchPolyline);
            return new VmPoint2d(station, PipeCenterlineElevation);
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "GetHashCode"

        public override int GetHashCode()
        {
            // Compute hash code based on Location's properties
            unchecked
            {
                // Combines X and Y with the usual 17 and 31 factors, and unchecked keeps overflow
                // wrapping even under a checked build setting. Z is left out, so nodes that differ
                // only in elevation share a hash.
                int hash = 17;
                hash = (hash * 31) + Location.X.GetHashCode();
                hash = (hash * 31) + Location.Y.GetHashCode();
                return hash;
            }
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "Equals"

        public override bool Equals(object obj)
        {
            // Equality compares Location alone, so Id and links play no part and two nodes at one
            // point are equal.
            if (obj is not BranchNode node)
                return false;

            // Only check point conditions
            return Location.Equals(node.Location);
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "ToString"

        public override string ToString()
        {
            return $"BranchNode: {Id}";
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "WriteDebugString"

        public void WriteDebugString(List<Guid> processedNodeIds)
        {
            // Writes the node Id and link count, records the node in processedNodeIds and passes
            // the list on to each link's own debug output.
            Utils.WriteDebugMessage(string.Join(
                "\n",
                "\t\t\tNodeId", Id,
                "\n\t\t\tLinkCount", Links.Count
            ), "WriteDebugString");

            processedNodeIds.Add(Id);

            foreach (var link in Links)
            {
                link.WriteDebugString("\t\t\t", processedNodeIds);
            }
        }

        #endregion

        // . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . 
        #region "ToVmBranchNode"

        public VmBranchNode ToVmBranchNode(List<VmBranchNode> nodes, Dictionary<Guid, VmBranchLink> linksDict)
        {
            // Copies node values into a view model and adds it to nodes before converting links,
            // so the list already holds this node when link conversion runs. linksDict makes each
            // link convert once: a link already converted from another node is reused, which gives
            // both ends the same view-model link.
            var node = new VmBranchNode()
            {
                Id = Id,
                Location = new VmPoint3d(Location.X, Location.Y, Location.Z),
                StructureObjId = new ObjectIdAdapter(StructureObjId),
                StructureName = StructureName,
                SurfaceElevation = SurfaceElevation,
                StructureElevationDrop = StructureElevationDrop,
                PipeCenterlineElevation = PipeCenterlineElevation,
                IsVertex = IsVertex,
                HasBeenAdjustedForMainNode = HasBeenAdjustedForMainNode,
                OriginalSourceLocation = new VmPoint2d(OriginalSourceLocation.X, OriginalSourceLocation.Y)
            };
            nodes.Add(node);

            foreach (var link in Links)
            {
                if (!linksDict.TryGetValue(link.Id, out VmBranchLink vmLink))
                {
                    vmLink = link.ToVmBranchLink(nodes, linksDict);
                    // Link conversion receives linksDict and may already have added this link, so
                    // the Add is guarded to avoid a duplicate-key exception.
                    if (!linksDict.ContainsKey(link.Id))
                    {
                        linksDict.Add(link.Id, vmLink);
                    }
                }

                node.Links.Add(vmLink);
            }
            return node;
        }

        #endregion

        // ............................
        #region "CheckConflicts"

        internal void CheckConflicts(VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds)
        {
            // Only the first node to reach a given structure id clears and refills its Conflicts;
            // later nodes with the same id return at once. The id is recorded even when it is null
            // or invalid.
            if (visitedConflictObjIds.Contains(StructureObjId))
                return;

            // Add structure object id to visited list
            visitedConflictObjIds.Add(StructureObjId);

            // Clear conflicts
            Conflicts.Clear();

            if (!StructureObjId.IsValid())
                return;

            // Only an object that opens as a structure is checked; anything else leaves Conflicts
            // empty.
            if (StructureObjId.GetObject(OpenMode.ForRead) is not Autodesk.Civil.DatabaseServices.Structure structure)
                return;

            // Check for conflicts with structure
            Conflicts.AddRange(structure.GetConflicts(conflictParams, Id, mainPipeObjId));
        }

        #endregion

        #endregion
    }
}
