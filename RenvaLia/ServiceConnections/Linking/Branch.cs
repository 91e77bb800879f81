/*
 * Models one branch of a service connection graph as a start node plus the nodes and links reached
 * from it. Most work is handed to recursive walks on StartNode; each call passes the branch Id and
 * a fresh visited set so the walk follows only this branch and stops at nodes it has already seen.
 * One constructor creates an empty branch. The other two rebuild a branch from a serialized model,
 * reusing nodes that have already been rebuilt. UpdateOrCreateBranch checks the start structure,
 * builds the pipes and then recomputes conflicts, and a paired get/set walk gathers profile view
 * ids from the pipes and structures and writes them back.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.Civil3D;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts;
using RenvaLia.ServiceConnections.Models;
using RenvaLia.Utilities;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using SCSettings.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using ZalteVia.ViewModels.Linking;

namespace RenvaLia.ServiceConnections.Linking
{
    /// <summary>
    /// Class defines a branch along a service connection. It consists of multiple <see cref="BranchNode"/> objects connected by
    /// <see cref="BranchLink"/> objects.
    /// </summary>
    public class Branch
    {
        /// <summary>
        /// The unique id for the <see cref="Branch"/>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The length of the <see cref="Branch"/>.
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// The node this <see cref="Branch"/> starts at.
        /// </summary>
        public BranchNode StartNode { get; set; }

        /// <summary>
        /// The custom parts created along these <see cref="Branch"/>.
        /// </summary>
        public List<CustomPart> CustomParts { get; set; }

        /// <summary>
        /// The elevation of the centerline of the pipe that starts at this node.
        /// </summary>
        public double StartCenterlinePipeElevation { get; set; }

        /// <summary>
        /// The conflicts associated with this <see cref="Branch"/>.
        /// </summary>
        public List<Conflict> Conflicts { get; set; }

        /// <summary>
        /// The <see cref="ProfileView"/>s this <see cref="Branch"/> touches.
        /// </summary>
        public HashSet<IAcadObjectId> ProfileViewObjIds { get; set; } = new HashSet<IAcadObjectId>();

        /// <summary>
        /// Creates a new instance of the <see cref="Branch"/>. This uses the default settings to define parameters not specified.
        /// </summary>
        /// <param name="startNode">The node this <see cref="Branch"/> starts at.</param>
        public Branch(BranchNode startNode)
        {
            // A fresh random Id. Every walk below passes this Id to StartNode so that only this
            // branch's path is followed.
            Id = Guid.NewGuid();

            StartNode = startNode;

            // Both lists start empty, so CheckBranchForConflicts and ToVmBranch can use them
            // without null checks. Length stays 0.0 until UpdateLength or the caller sets it.
            Conflicts = new List<Conflict>();

            CustomParts = new List<CustomPart>();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Branch"/> class using the serialized molde version of the class, <see cref="MBranch"/>.
        /// </summary>
        /// <param name="mBranch">Serialized version of the <see cref="Branch"/> class.</param>
        public Branch(MBranch mBranch, MServiceConnectionBase mServConnBase, Dictionary<Guid, BranchNode> branchNodesProcessed, 
            Dictionary<Guid, BranchLink> branchLinksProcessed, VmServiceConnectionCustom vmServConnCustom)
        {
            // Unlike the first constructor, this keeps the serialized Id instead of generating a
            // new one.
            Id = mBranch.Id;

            Conflicts = new List<Conflict>();


            Utils.WriteDebugMessage($"{UIStringsAlias.BranchId}\t{Id}", ".ctor");
            // A node shared with an earlier branch or node has already been rebuilt and sits in
            // branchNodesProcessed, so that instance is reused and the object graph keeps a single
            // copy of it. Otherwise the node is rebuilt from the model's node list, and the two
            // dictionaries are passed on to BranchNode's constructor.
            if (!branchNodesProcessed.TryGetValue(mBranch.StartNodeId, out BranchNode branchNodeStart))
            {
                var mStartNode = mServConnBase.BranchNodes.FirstOrDefault(n => n.Id == mBranch.StartNodeId);

                // If no serialized node has the start id, branchNodeStart is left null and
                // StartNode is null.
                if (mStartNode != null)
                    branchNodeStart = new BranchNode(mStartNode, mServConnBase, branchNodesProcessed,
                        branchLinksProcessed);
            }

            StartNode = branchNodeStart;
            Utils.WriteDebugMessage($"\tStartNodeId:\t{StartNode.Id}", ".ctor");

            // Each serialized custom part is rebuilt with the custom view model and the whole base
            // model.
            CustomParts = mBranch.CustomParts.Select(c => new CustomPart(vmServConnCustom, c, mServConnBase)).ToList();

            Length = mBranch.Length;

            // Handles become object ids in the current database, and ids whose IsValid is false
            // are dropped. UnionWith adds them to the set that the property initializer already
            // created and ignores duplicates.
            ProfileViewObjIds.UnionWith(mBranch.ProfileViewHandles.Select(h => new ObjectIdAdapter(h.ToObjectId())).Where(o => o.IsValid));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Branch"/> class using the serialized molde version of the class, <see cref="MBranch"/>.
        /// </summary>
        /// <param name="mBranch">Serialized version of the <see cref="Branch"/> class.</param>
        public Branch(MBranch mBranch, MCustomPartGraph mCustomPartGraph, Dictionary<Guid, BranchNode> branchNodesProcessed,
            Dictionary<Guid, BranchLink> branchLinksProcessed, VmServiceConnectionCustom vmServConnCustom)
        {
            // Same steps as the constructor above, but nodes and custom parts are resolved against
            // a custom part graph model, and no debug messages are written.
            Id = mBranch.Id;

            Conflicts = new List<Conflict>();

            if (!branchNodesProcessed.TryGetValue(mBranch.StartNodeId, out BranchNode branchNodeStart))
            {
                var mStartNode = mCustomPartGraph.BranchNodes.FirstOrDefault(n => n.Id == mBranch.StartNodeId);

                if (mStartNode != null)
                    branchNodeStart = new BranchNode(mStartNode, mCustomPartGraph, branchNodesProcessed,
                        branchLinksProcessed);
            }

            StartNode = branchNodeStart;

            CustomParts = mBranch.CustomParts.Select(c => new CustomPart(vmServConnCustom, c, mCustomPartGraph)).ToList();

            Length = mBranch.Length;

            ProfileViewObjIds.UnionWith(mBranch.ProfileViewHandles.Select(h => new ObjectIdAdapter(h.ToObjectId())).Where(o => o.IsValid));
        }

        /// <summary>
        /// Walks from StartNode along this branch's links with an empty visited set and an
        /// accumulated length of 0.0, then replaces the stored Length. TryGetBranchNode compares
        /// stations against this value, so it must be refreshed after nodes change, as UpdateBranch
        /// does.
        /// </summary>
        public void UpdateLength()
        {
            Length = StartNode.GetBranchLength(Id, new HashSet<Guid>(), 0.0);
        }

        /// <summary>
        /// The order matters. The start structure is checked first, and then pipes are created or
        /// updated while walking from StartNode. Conflicts are computed last, so they see the pipes
        /// just built. The walk always starts at StartNode even when startBranchNode is given;
        /// endBranchNode is only passed on to the pipe walk.
        /// </summary>
        public void UpdateOrCreateBranch(Guid graphId, VmPartSelect structureSelectStart, VmPartSelect structureSelectEnd,
            VmPartSelect structureSelectIntermediate, VmPartSelect pipeSelect, Network lateralNetwork, double slope, VmConflictParameters conflictParams,
            ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds, VmServiceConnectionBase vmServConnCustom, BranchNode startBranchNode = null, BranchNode endBranchNode = null)
        {
            // A fresh set for each call, so nodes visited in an earlier update don't stop this
            // walk.
            HashSet<Guid> visitedNodeIds = new HashSet<Guid>();

            if (startBranchNode == null)
                StartNode.CheckStructure(graphId, lateralNetwork, structureSelectStart, UIStringsAlias.BranchId + ": " + Id.ToString(), vmServConnCustom);
            else
                startBranchNode.CheckStructure(graphId, lateralNetwork, structureSelectStart, UIStringsAlias.BranchId + ": " + Id.ToString(), vmServConnCustom);
            StartNode.UpdateOrCreatePipes(graphId, Id, structureSelectEnd, structureSelectIntermediate, pipeSelect, lateralNetwork, slope, visitedNodeIds,
                endBranchNode, UIStringsAlias.BranchId + ": " + Id.ToString(), vmServConnCustom);

            CheckBranchForConflicts(conflictParams, mainPipeObjId, visitedConflictObjIds);
        }

        /// <summary>
        /// Uses only the given polyline, not the branch's nodes; GetPolyline can supply one. The
        /// range is inclusive. For a polyline of length 50, a distance of 50.0 returns the end
        /// point, while 50.1 or -0.1 writes a message, sets the origin and returns false.
        /// </summary>
        public bool TryGetPointAlongBranch(Polyline branchPoly, double distance, out Point3d pt3d)
        {
            if (distance < 0.0 || distance > branchPoly.Length)
            {
                Utils.WriteMessage(string.Format("{0} Distance: {1:0.000}", UIStringsAlias.WriteMessageOutsideLimits, distance));
                pt3d = new Point3d(0.0, 0.0, 0.0);
                return false;
            }

            pt3d = branchPoly.GetPointAtDist(distance);
            return true;
        }

        /// <summary>
        /// The out lengths stay NaN unless the interior lookup sets them. A station within
        /// TestDistanceNodes of 0 returns StartNode, and a station at or past Length (with the same
        /// tolerance) returns the last node. Neither of these needs a link to split, so linkToSplit
        /// is null.
        /// </summary>
        public bool TryGetBranchNode(double station, out BranchNode branchNode, out BranchLink linkToSplit, out double startLength, out double endLength)
        {
            startLength = double.NaN;
            endLength = double.NaN;

            if (station.IsClose(0.0, ServiceConnectionGraph.TestDistanceNodes))
            {
                branchNode = StartNode;
                linkToSplit = null;
                return true;
            }
            else if (station.IsGreaterThanOrEqual(Length, ServiceConnectionGraph.TestDistanceNodes))
            {
                // Stations beyond Length are not rejected; they clamp to the last node of the
                // branch.
                branchNode = StartNode.GetLastBranchNode(new HashSet<Guid>(), Id);
                linkToSplit = null;
                return true;
            }

            // Any other station is found by walking from StartNode with an accumulated distance of
            // 0.0. The walk may return the link to split and the lengths on each side of the
            // station.
            return StartNode.TryGetBranchNodeAtStation(new HashSet<Guid>(), Id, station, 0.0, out branchNode,
                out linkToSplit, out startLength, out endLength);
        }

        /// <summary>
        /// This takes a <see cref="Polyline"/> and generates a <see cref="ServiceConnectionGraph"/> using the start and end locations determined
        /// by the locations of the <see cref="BranchNode"/>.
        /// </summary>
        /// <param name="poly">The polyline that contains the path along the road between two locations.</param>
        /// <param name="startNode">The node to start generating branches at.</param>
        /// <param name="endNode">The node to end generating branches at.</param>
        public static ServiceConnectionGraph GetLinksBetweenLocations(Guid graphId, Polyline poly, BranchNode startNode, BranchNode endNode)
        {
            // The input polyline is cut between the two node locations. If the cut fails, the
            // result is null and the method returns null without building a graph.
            using (Polyline tempPoly = poly.GetPartialPolyline(startNode.Location, endNode.Location))
            {
                if (tempPoly == null)
                    return null;

                ServiceConnectionGraph branch = new ServiceConnectionGraph() { Id = graphId };

                // The start and end nodes are new copies that carry location, pipe elevation,
                // structure id and name, so the caller's nodes are not linked into the new graph.
                BranchNode tempStart = new BranchNode(startNode.Location, true)
                {
                    PipeCenterlineElevation = startNode.PipeCenterlineElevation,
                    StructureObjId = startNode.StructureObjId,
                    StructureName = startNode.StructureName
                };
                BranchNode tempEnd = new BranchNode(endNode.Location, true)
                {
                    PipeCenterlineElevation = endNode.PipeCenterlineElevation,
                    StructureObjId = endNode.StructureObjId,
                    StructureName = endNode.StructureName
                };
                branch.Graph.Add(tempStart);
                branch.Graph.Add(tempEnd);
                branch.AddPolyline(tempPoly, tempStart, tempEnd);

                // The start copy becomes the main node before AssignPathsFromMainBranch runs.
                branch.MainNodeId = tempStart.Id;

                branch.AssignPathsFromMainBranch();
                return branch;
            }
        }

        /// <summary>
        /// Generates a new polyline given a defined branch.
        /// </summary>
        public Polyline GetPolyline()
        {
            // The polyline is created here and is not added to any database, so the caller must
            // add or dispose it.
            Polyline branchPoly = new Polyline();
            int countVertices = 0;
            List<(Point2d, double)> locations = new List<(Point2d, double)>();

            Utils.WriteDebugMessage("GetPolyline_BranchId\t" + Id.ToString(), "GetPolyline");
            // The walk fills locations in path order with one bulge per vertex, beginning from
            // StartNode's location.
            StartNode.GetPolylineLocations(new HashSet<Guid>(), Id, locations, StartNode.Location);

            foreach ((var loc, var bulge) in locations)
            {
                // Vertices are appended in walk order with zero start and end widths.
                // ConstantWidth then applies a width of 1.0 to the whole polyline.
                branchPoly.AddVertexAt(countVertices++, loc, bulge, 0, 0);
            }
            branchPoly.ConstantWidth = 1.0;
            return branchPoly;
        }

        /// <summary>
        /// Collects this branch's links in the order the walk from StartNode reaches them.
        /// </summary>
        public List<BranchLink> GetBranchLinks()
        {
            List<BranchLink> branchLinks = new List<BranchLink>();
            StartNode.GetBranchLinks(new HashSet<Guid>(), Id, branchLinks);

            return branchLinks;
        }

        /// <summary>
        /// Results are gathered in a local list and assigned at the end. Clearing first keeps
        /// repeated calls from adding duplicates. The same visitedConflictObjIds list is passed to
        /// every check in this call tree, including recursive checks of custom part branches.
        /// </summary>
        public void CheckBranchForConflicts(VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds)
        {
            Conflicts.Clear();

            List<Conflict> conflicts = new List<Conflict>();

            // The start node is checked on its own first; the walk that follows collects conflicts
            // from the rest of the branch.
            StartNode.CheckConflicts(conflictParams, mainPipeObjId, visitedConflictObjIds);
            conflicts.AddRange(StartNode.Conflicts);
            StartNode.GetBranchConflicts(new HashSet<Guid>(), Id, conflicts, conflictParams, mainPipeObjId, visitedConflictObjIds);

            foreach (var customPart in CustomParts)
            {
                // A custom part without a node is skipped entirely, even if it has a pipe graph.
                if (customPart.Node == null)
                    continue;

                customPart.Node.CheckConflicts(conflictParams, mainPipeObjId, visitedConflictObjIds);
                conflicts.AddRange(customPart.Node.Conflicts);

                if (customPart.PipeGraph == null)
                    continue;

                foreach (var branch in customPart.PipeGraph.Branches)
                {
                    // Recursion into each branch of the custom part's pipe graph. That branch
                    // refreshes its own Conflicts list, which is then added to this branch's list.
                    branch.CheckBranchForConflicts(conflictParams, mainPipeObjId, visitedConflictObjIds);
                    conflicts.AddRange(branch.Conflicts);
                }
            }

            Conflicts.AddRange(conflicts);
        }

        /// <summary>
        /// StartNode.UpdateNode compares this branch with compareBranch, starting from both start
        /// nodes, and fills addedNodes. removeNodeIds is always returned empty here. Length is then
        /// recomputed from the updated nodes.
        /// </summary>
        internal void UpdateBranch(Guid graphId, Branch compareBranch, out List<BranchNode> addedNodes, out List<Guid> removeNodeIds)
        {
            addedNodes = new List<BranchNode>();
            removeNodeIds = new List<Guid>();

            StartNode.UpdateNode(new HashSet<Guid>(), new HashSet<Guid>(), graphId, Id, compareBranch.StartNode, compareBranch.Id, addedNodes);
            
            UpdateLength();
            
        }

        public VmBranch ToVmBranch(List<VmBranchNode> nodes, Dictionary<Guid, VmBranchLink> linksDict, VmServiceConnectionBase vmServConn)
        {
            // Nodes and linksDict are shared across calls for several branches. An existing
            // view-model node with the same Id is reused, and a new one is appended, so a shared
            // node maps to a single view-model object.
            VmBranchNode vmStartNode = nodes.FirstOrDefault(x => x.Id == StartNode.Id);
            if (vmStartNode == null)
            {
                vmStartNode = StartNode.ToVmBranchNode(nodes, linksDict);
                nodes.Add(vmStartNode);
            }

            return new VmBranch()
            {
                Id = Id,
                StartNode = vmStartNode,
                Length = Length,
                ProfileViewObjIds = new HashSet<IAcadObjectId>(ProfileViewObjIds),
                CustomParts = new System.Collections.ObjectModel.ObservableCollection<VmCustomPart>(CustomParts.Select(x =>
                    x.ToVmCustomPart(vmServConn as VmServiceConnectionCustom))),
                StartCenterlinePipeElevation = StartCenterlinePipeElevation,
                Links = new System.Collections.ObjectModel.ObservableCollection<VmBranchLink>(GetBranchLinks().Select(x =>
                    x.ToVmBranchLink(nodes, linksDict))),
                Conflicts = new System.Collections.ObjectModel.ObservableCollection<VmConflict>(this.Conflicts.Select(c => c.ToVmConflict()))
            };
        }

        /// <summary>
        /// Adds to ProfileViewObjIds without clearing it, reading from the pipes and structures on
        /// this branch's links and then from the nodes and links of each custom part's pipe graph.
        /// The visited sets are shared across both stages, so each node and link is read once.
        /// GetObject needs an active transaction on the database.
        /// </summary>
        internal void GetProfileViewObjIds()
        {
            List<BranchLink> branchLinks = GetBranchLinks();

            HashSet<BranchNode> visitedNodes = new HashSet<BranchNode>();
            HashSet<BranchLink> visitedLinks = new HashSet<BranchLink>();

            foreach (BranchLink branchLink in branchLinks)
            {
                ProcessLinkForGetProfileViewObjIds(visitedNodes, visitedLinks, branchLink);
            }

            Structure structure;
            foreach (var customPart in CustomParts)
            {
                if (customPart.PipeGraph == null)
                    continue;

                foreach (BranchNode branchNode in customPart.PipeGraph.Graph)
                {
                    // HashSet.Add returns false for a node already seen, so its structure is read
                    // only once. Its links are still passed on, and
                    // ProcessLinkForGetProfileViewObjIds skips links already handled.
                    if (visitedNodes.Add(branchNode))
                    {
                        if (branchNode.StructureObjId.IsValid() && (structure = branchNode.StructureObjId.GetObject(OpenMode.ForRead) as Structure) != null)
                        {
                            structure.UpdateProfileViewObjIdsHashSet(ProfileViewObjIds);
                        }
                    }

                    foreach (BranchLink branchLink in branchNode.Links)
                    {
                        ProcessLinkForGetProfileViewObjIds(visitedNodes, visitedLinks, branchLink);
                    }
                }
            }
        }

        /// <summary>
        /// The link is marked visited before anything is read. Its pipe is read, and then each end
        /// node not yet visited has its structure read. Ids that are not valid, and objects of
        /// another type, are passed over.
        /// </summary>
        private void ProcessLinkForGetProfileViewObjIds(HashSet<BranchNode> visitedNodes, HashSet<BranchLink> visitedLinks, BranchLink branchLink)
        {
            Pipe branchPipe;
            Structure structureA, structureB;

            if (visitedLinks.Contains(branchLink))
                return;
            visitedLinks.Add(branchLink);

            if (branchLink.PipeObjId.IsValid() && (branchPipe = branchLink.PipeObjId.GetObject(OpenMode.ForRead) as Pipe) != null)
            {
                branchPipe.UpdateProfileViewObjIdsHashSet(ProfileViewObjIds);
            }

            if (!visitedNodes.Contains(branchLink.NodeA))
            {
                visitedNodes.Add(branchLink.NodeA);
                if (branchLink.NodeA.StructureObjId.IsValid() && (structureA = branchLink.NodeA.StructureObjId.GetObject(OpenMode.ForRead) as Structure) != null)
                {
                    structureA.UpdateProfileViewObjIdsHashSet(ProfileViewObjIds);
                }
            }

            if (!visitedNodes.Contains(branchLink.NodeB))
            {
                visitedNodes.Add(branchLink.NodeB);
                if (branchLink.NodeB.StructureObjId.IsValid() && (structureB = branchLink.NodeB.StructureObjId.GetObject(OpenMode.ForRead) as Structure) != null)
                {
                    structureB.UpdateProfileViewObjIdsHashSet(ProfileViewObjIds);
                }
            }
        }

        /// <summary>
        /// Mirrors GetProfileViewObjIds, using the same traversal and visited-set rules. Each pipe
        /// and structure is opened ForWrite and given the branch's whole ProfileViewObjIds set, so
        /// this needs an active transaction in which the objects can be opened for write.
        /// </summary>
        internal void SetProfileViewObjIds()
        {
            List<BranchLink> branchLinks = GetBranchLinks();

            HashSet<BranchNode> visitedNodes = new HashSet<BranchNode>();
            HashSet<BranchLink> visitedLinks = new HashSet<BranchLink>();

            foreach (BranchLink branchLink in branchLinks)
            {
                ProcessLinkForSetProfileViewObjIds(visitedNodes, visitedLinks, branchLink);
            }

            Structure structure;
            foreach (var customPart in CustomParts)
            {
                if (customPart.PipeGraph == null)
                    continue;

                foreach (BranchNode branchNode in customPart.PipeGraph.Graph)
                {
                    // Same once-per-node rule as in GetProfileViewObjIds. The structure is written
                    // once, but its links are still visited.
                    if (visitedNodes.Add(branchNode))
                    {
                        if (branchNode.StructureObjId.IsValid() && (structure = branchNode.StructureObjId.GetObject(OpenMode.ForWrite) as Structure) != null)
                        {
                            structure.SetProfileViewObjIds(ProfileViewObjIds);
                        }
                    }

                    foreach (BranchLink branchLink in branchNode.Links)
                    {
                        ProcessLinkForSetProfileViewObjIds(visitedNodes, visitedLinks, branchLink);
                    }
                }
            }
        }

        /// <summary>
        /// Same shape as ProcessLinkForGetProfileViewObjIds, but it opens each object ForWrite and
        /// sets the ids instead of adding to them.
        /// </summary>
        private void ProcessLinkForSetProfileViewObjIds(HashSet<BranchNode> visitedNodes, HashSet<BranchLink> visitedLinks, BranchLink branchLink)
        {
            Pipe branchPipe;
            Structure structureA, structureB;

            if (visitedLinks.Contains(branchLink))
                return;
            visitedLinks.Add(branchLink);

            if (branchLink.PipeObjId.IsValid() && (branchPipe = branchLink.PipeObjId.GetObject(OpenMode.ForWrite) as Pipe) != null)
            {
                branchPipe.SetProfileViewObjIds(ProfileViewObjIds);
            }

            if (!visitedNodes.Contains(branchLink.NodeA))
            {
                visitedNodes.Add(branchLink.NodeA);
                if (branchLink.NodeA.StructureObjId.IsValid() && (structureA = branchLink.NodeA.StructureObjId.GetObject(OpenMode.ForWrite) as Structure) != null)
                {
                    structureA.SetProfileViewObjIds(ProfileViewObjIds);
                }
            }

            if (!visitedNodes.Contains(branchLink.NodeB))
            {
                visitedNodes.Add(branchLink.NodeB);
                if (branchLink.NodeB.StructureObjId.IsValid() && (structureB = branchLink.NodeB.StructureObjId.GetObject(OpenMode.ForWrite) as Structure) != null)
                {
                    structureB.SetProfileViewObjIds(ProfileViewObjIds);
                }
            }
        }

        /// <summary>
        /// Delegates to StartNode with an empty list of visited node ids. No branch Id is passed,
        /// unlike the other walks.
        /// </summary>
        public void WriteDebugString()
        {
            List<Guid> visitedBranchNodeIds = new List<Guid>();

            StartNode.WriteDebugString(visitedBranchNodeIds);
        }
    }
}
