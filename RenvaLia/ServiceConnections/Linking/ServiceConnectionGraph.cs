/*
 * Builds and maintains a graph of nodes joined by links that traces a service connection's lateral
 * route through drawing pipes and polylines, then uses that graph to create, test and update the
 * connection. Nodes are found or created by horizontal snapping within TestDistanceNodes, and each
 * link is registered in the Links list of both its end nodes, so links are reached only through
 * nodes. Disconnected pieces can be split into separate graphs and attached to a graph that
 * reaches a main pipe. Once a main node is known, either loaded from a saved model or found by
 * ProcessMains, a walk outward from it partitions the links into branches sorted longest first, so
 * Branches[0] serves as the main branch. GetTestValues, CreateServiceConnection and
 * UpdateServiceConnection then combine those branches with an elevation, slope or custom template
 * to compute cover and conflict values, build or refresh the drawing objects, and mirror the
 * result into view models.
 */
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using NetTopologySuite.Geometries;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using RenvaLia.Extensions;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.Civil3D;
using RenvaLia.ServiceConnections.Models;
using RenvaLia.Services;
using RenvaLia.Utilities;
using ZalteVia.Extensions;
using ZalteVia.Services;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using SCSettings.Enums;
using SCSettings.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media.Media3D;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace RenvaLia.ServiceConnections.Linking
{
    /// <summary>
    /// Holds nodes, the branches that partition their links, and the main pipe data that the
    /// elevation calculations start from. Nodes and links are shared by reference, so several graph
    /// objects can point at the same instances after SplitGraph or CheckForAttachment.
    /// </summary>
    public class ServiceConnectionGraph
    {
        /// <summary>
        /// Stamped onto every link as GraphId when links are created, split or absorbed.
        /// FindBranches and FindUpdateBranches follow only links whose GraphId equals this value,
        /// so a link stamped by another graph is invisible to this graph's branch walk.
        /// </summary>
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Shared by all graphs. GetBranchNode treats a point as the same node as an existing one
        /// when the two lie within this horizontal distance, which is how touching pipes and
        /// polyline vertices become connected.
        /// </summary>
        public static double TestDistanceNodes { get; set; }
        /// <summary>
        /// Shared by all graphs. ProcessMains accepts a dead-end node as the main connection point
        /// only when its horizontal distance to a main pipe is not greater than this value.
        /// </summary>
        public static double TestDistanceMains { get; set; }
        /// <summary>
        /// All nodes of the graph. Links have no list of their own; each one sits in the Links list
        /// of both of its end nodes, which is why every method that visits links uses a visited set
        /// to see each link once.
        /// </summary>
        public List<BranchNode> Graph { get; set; }
        public ObjectId MainPipeObjId { get; set; }
        public ObjectId MainNetworkObjId { get; set; }
        public string MainPipeName { get; set; }
        public double MainPipeDiameterOrHeight { get; set; }
        public double MainPipeWallThickness { get; set; }
        public double MainPipeWidth { get; set; }
        /// <summary>
        /// Id of the node where the lateral meets the main pipe. While it is null,
        /// AssignPathsFromMainBranch and UpdatePathsFromMainBranch return without doing anything.
        /// </summary>
        public Guid? MainNodeId { get; set; }
        public ZalteVia.ViewModels.Settings.RuleSets.TestValues ConditionTestValues { get; set; }
        /// <summary>
        /// Centerline elevation of the main pipe at the main node. UpdateMainPipe reads it from the
        /// pipe at the node's location, and the start elevations and the depth in GetTestValues are
        /// derived from it.
        /// </summary>
        public double MainPipeCenterElevation { get; set; }
        /// <summary>
        /// Kept longest first after path assignment. GetTestValues, CreateServiceConnection and
        /// UpdateServiceConnection index Branches[0] as the main branch, so it has to be non-empty
        /// before the update path and the cover calculation run.
        /// </summary>
        public List<Branch> Branches { get; set; }


        /// <summary>
        /// Empty graph with a fresh Id and no main node. SplitGraph creates one of these for each
        /// connected component.
        /// </summary>
        public ServiceConnectionGraph()
        {
            Name = string.Empty;
            Id = Guid.NewGuid();
            Graph = new List<BranchNode>();
            Branches = new List<Branch>();
        }
        /// <summary>
        /// Rebuilds a graph from a saved service connection model. The nodes are converted first
        /// and the branches second, and the same two dictionaries are passed to both conversions,
        /// so the node and link objects created while converting the nodes are available when the
        /// branches are built.
        /// </summary>
        public ServiceConnectionGraph(RenvaLia.ServiceConnections.Models.MServiceConnectionBase mServiceConnBase, ZalteVia.ViewModels.ServiceConnections.VmServiceConnectionBase vmServConn)
        {
            Name = string.Empty;
            Id = mServiceConnBase.Id;
            var branchNodesProcessed = new Dictionary<Guid, BranchNode>();
            var branchLinksProcessed = new Dictionary<Guid, BranchLink>();
            Graph = mServiceConnBase.BranchNodes.Select(x => BranchNode.GetBranchNode(x, mServiceConnBase, branchNodesProcessed, branchLinksProcessed)).ToList();

            // The view model is passed as VmServiceConnectionCustom, so for elevation or slope
            // connections the Branch constructor receives null here.
            Branches = mServiceConnBase.Branches.Select(b => new Branch(b, mServiceConnBase, branchNodesProcessed, branchLinksProcessed, vmServConn as VmServiceConnectionCustom)).ToList();
            // Debug output only. It lists every converted link with its branch, end node and graph
            // ids, and then the ids of the converted nodes.
            Utils.WriteDebugMessage($"\t\tBranchLinksProcessed:\n{String.Join("_____\n", branchLinksProcessed.Select(x => string.Join("\t", "\t\t\tLinkId", x.Value.Id, "\n\t\t\tBranchId", x.Value.BranchId, "\n\t\t\tNodeAId", x.Value.NodeA.Id, "\n\t\t\tNodeBId", x.Value.NodeB.Id, "\n\t\t\tGraphId", x.Value.GraphId)))}");
            Utils.WriteDebugMessage($"\t\t{"branchNodesProcessed"}:\n{String.Join("_____\n", branchNodesProcessed.Select(x => string.Join("\t", "\t\t\tLinkId", x.Value.Id )))}");

            MainNodeId = mServiceConnBase.MainNodeId;
            // The saved handles are turned back into ObjectIds for the current drawing before the
            // main pipe is opened.
            MainPipeObjId = mServiceConnBase.PipeMain.PipeHandle.ToObjectId();
            MainNetworkObjId = mServiceConnBase.PipeMain.NetworkHandle.ToObjectId();
            // When the main pipe can no longer be opened, construction stops here. MainNodeId and
            // both ObjectIds are already set, but the name and dimensions keep their defaults
            // until UpdateMainPipe succeeds.
            if (MainPipeObjId.TryGetForRead() is not Pipe mainPipe)
            {
                Debug.WriteLine("Main pipe not found.");
                return;
            }

            MainPipeName = mainPipe.Name;
            // The dimensions and the centerline elevation come from the saved model rather than
            // from the pipe, and only the name is read from the drawing. UpdateMainPipe later
            // replaces them with values taken from the pipe.
            MainPipeDiameterOrHeight = mServiceConnBase.PipeMain.DiameterOrHeight;
            MainPipeWallThickness = mServiceConnBase.PipeMain.WallThickness;
            MainPipeWidth = mServiceConnBase.PipeMain.Width;
            MainPipeCenterElevation = mServiceConnBase.PipeMain.ElevationCenterline;
        }
        /// <summary>
        /// Builds a graph from selected objects. Because every endpoint goes through the same
        /// snapping lookup, pipes and polylines whose ends lie within TestDistanceNodes of each
        /// other share nodes and become connected. Any other object type only produces a message.
        /// </summary>
        public ServiceConnectionGraph(List<ObjectId> objIds)
        {
            Name = string.Empty;
            Id = Guid.NewGuid();
            Graph = new List<BranchNode>();
            Branches = new List<Branch>();
            // Objects are classified by exact DXF class name, so an object is accepted only when
            // its runtime class reports the same DXF name as Pipe or Polyline.
            var pipeClassName = RXObject.GetClass(typeof(Pipe)).DxfName;
            var polyClassName = RXObject.GetClass(typeof(Polyline)).DxfName;
            foreach (var objId in objIds)
            {
                if (objId.ObjectClass.DxfName == pipeClassName)
                {
                    AddPipe(objId);
                }
                else if (objId.ObjectClass.DxfName == polyClassName)
                {
                    AddPolyline(objId);
                }
                else
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageObjectIsNotCorrect);
                }
            }
        }
        /// <summary>
        /// Rebuilds the graph of a custom part, using the same node-then-branch conversion with
        /// shared dictionaries as the service connection constructor. No main pipe data is loaded,
        /// so the main pipe fields stay at their defaults.
        /// </summary>
        public ServiceConnectionGraph(MCustomPartGraph mCustomPartGraph, VmServiceConnectionCustom vmServConnCustom)
        {
            Name = string.Empty;
            Id = mCustomPartGraph.Id;
            var branchNodesProcessed = new Dictionary<Guid, BranchNode>();
            var branchLinksProcessed = new Dictionary<Guid, BranchLink>();
            Graph = mCustomPartGraph.BranchNodes.Select(x => BranchNode.GetBranchNode(x, mCustomPartGraph, branchNodesProcessed, branchLinksProcessed)).ToList();
            Branches = mCustomPartGraph.Branches.Select(b => new Branch(b, mCustomPartGraph, branchNodesProcessed, branchLinksProcessed, vmServConnCustom)).ToList();
            MainNodeId = mCustomPartGraph.MainNodeId;
        }
        /// <summary>
        /// ObjectId.GetObject needs an active transaction. An id that does not open as a Polyline
        /// is skipped with a debug line.
        /// </summary>
        public void AddPolyline(ObjectId polyObjId)
        {
            if (polyObjId.GetObject(OpenMode.ForRead) is not Polyline poly)
            {
                Debug.WriteLine("Polyline not found.");
                return;
            }
            // Passing null for both end nodes makes every vertex, including the first and last, go
            // through snapping.
            AddPolyline(poly, null, null);
        }
        /// <summary>
        /// Adds one link per segment, each joining vertex i to vertex i+1. For example, a polyline
        /// with 4 vertices yields segments 0, 1 and 2, so 3 links and at most 4 nodes. The optional
        /// start and end nodes stand in for the first and last vertex so that a caller can attach
        /// the polyline to nodes it already has.
        /// </summary>
        public void AddPolyline(Polyline poly, BranchNode startNode, BranchNode endNode)
        {
            if (poly.Length == 0)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagePolylineHasNoLengthSkipping);
                return;
            }
            // Reports with the same message as the zero-length case.
            if (poly.NumberOfVertices == 0)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagePolylineHasNoLengthSkipping);
                return;
            }

            for (var i = 0; i < poly.NumberOfVertices - 1; i++)
            {
                ProcessPolylineSegment(poly, i, startNode, endNode);
            }
        }
        /// <summary>
        /// Resolves the two end nodes of segment i and links them. startNodeProcessed replaces
        /// vertex i only when i is 0, and endNodeProcessed replaces vertex i+1 only when i is the
        /// last segment index, NumberOfVertices - 2. For example, with 5 vertices the end override
        /// is used only at i = 3.
        /// </summary>
        public void ProcessPolylineSegment(Polyline poly, int i, BranchNode startNodeProcessed, BranchNode endNodeProcessed, Guid? branchId = null)
        {
            var segType = poly.GetSegmentType(i);
            var startNode = i == 0 && startNodeProcessed != null ? startNodeProcessed : GetBranchNode(poly.GetPoint3dAt(i), true);
            // The start node is excluded from the search, so a segment shorter than
            // TestDistanceNodes does not snap its end back onto its own start and form a link from
            // a node to itself.
            var endNode = i == poly.NumberOfVertices - 2 && endNodeProcessed != null ? endNodeProcessed : GetBranchNode(poly.GetPoint3dAt(i + 1), true, startNode);
            switch (segType)
            {
                case SegmentType.Line:
                    {
                        // The link keeps the segment's plan-view endpoints, the polyline and the
                        // segment index, and is added to both end nodes so that either node can
                        // reach the other through it.
                        var linkData = new BranchLink(Id, startNode.Location.ToPoint2d(), endNode.Location.ToPoint2d(), poly, i, startNode, endNode);
                        // A branch id is supplied when CheckBranchLinksForMovedNodes appends
                        // segments added to an existing polyline.
                        if (branchId != null)
                        {
                            linkData.BranchId = branchId.Value;
                        }
                        startNode.Links.Add(linkData);
                        endNode.Links.Add(linkData);
                        break;
                    }
                case SegmentType.Arc:
                    {
                        var linkData = new BranchLink(Id, startNode.Location.ToPoint2d(), endNode.Location.ToPoint2d(), poly, i, startNode, endNode);
                        if (branchId != null)
                        {
                            linkData.BranchId = branchId.Value;
                        }
                        startNode.Links.Add(linkData);
                        endNode.Links.Add(linkData);
                        break;
                    }
                // Degenerate segments get no link, but the GetBranchNode calls above have already
                // added any new end nodes to Graph, so such nodes can remain without links.
                case SegmentType.Coincident:
                case SegmentType.Point:
                case SegmentType.Empty:
                default:
                    break;
            }
        }
        /// <summary>
        /// Adds one link for a whole pipe, whatever its shape. A pipe that is missing or has zero
        /// plan length is reported and skipped. The end nodes are snapped like polyline vertices.
        /// </summary>
        public void AddPipe(ObjectId pipeObjId)
        {
            if (pipeObjId.GetObject(OpenMode.ForRead) is not Pipe pipe)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagePipeNotFound);
                return;
            }
            if (pipe.Length2D == 0)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagePipeHasNoLengthSkipping);
                return;
            }
            
            var startNode = GetBranchNode(pipe.StartPoint, true);
            // When the pipe is attached to a structure at its start, the node records that
            // structure and its name, or an empty name if the id does not open as a Structure.
            if (pipe.StartStructureId.IsValid())
            {
                startNode.StructureObjId = pipe.StartStructureId;
                startNode.StructureName = (startNode.StructureObjId.GetObject(OpenMode.ForRead) as Structure)?.Name ?? string.Empty;
            }
            // The start node is excluded so that a very short pipe cannot end on the node it
            // starts from.
            var endNode = GetBranchNode(pipe.EndPoint, true, startNode);
            if (pipe.EndStructureId.IsValid())
            {
                endNode.StructureObjId = pipe.EndStructureId;
                endNode.StructureName = (endNode.StructureObjId.GetObject(OpenMode.ForRead) as Structure)?.Name ?? string.Empty;
            }
            // The same link object goes into both nodes' lists, which the visited-set traversals
            // elsewhere rely on.
            var linkData = new BranchLink(Id, pipe, startNode, endNode);
            startNode.Links.Add(linkData);
            endNode.Links.Add(linkData);
        }
        
        /// <summary>
        /// Returns the nearest existing node within TestDistanceNodes, measured horizontally, or
        /// creates a new node and appends it to Graph. The strict comparison keeps the first node
        /// found when two are equally close. For example, with a tolerance of 0.5 and nodes at 0.3
        /// and 0.2 from the point, the 0.2 node is returned; if no node is within 0.5, a new node
        /// is placed at the given 3D point.
        /// </summary>
        private BranchNode GetBranchNode(Point3d location, bool isVertex, BranchNode excludeNode = null)
        {
            var minDist = double.MaxValue;
            BranchNode minNode = null;
            foreach (var node in Graph)
            {
                if (node == excludeNode)
                {
                    continue;
                }
                // The IsCloseXY check filters by tolerance first, and only nodes that pass it are
                // ranked by exact horizontal distance.
                if (!node.Location.IsCloseXY(location, TestDistanceNodes, out _))
                {
                    continue;
                }
                var dist = node.Location.DistanceToHorizontal(location);
                if (dist >= minDist)
                {
                    continue;
                }
                minDist = dist;
                minNode = node;
            }
            if (minNode != null)
            {
                return minNode;
            }

            var newnode = new BranchNode(location, isVertex);
            Graph.Add(newnode);
            return newnode;
        }
        /// <summary>
        /// Separates the graph into connected components by depth-first search and returns one new
        /// graph for each. The components reuse the same node and link objects, the original Graph
        /// list is left as it was, and each link's GraphId is restamped to its component's Id. The
        /// returned graphs have no branches and no main node.
        /// </summary>
        public List<ServiceConnectionGraph> SplitGraph()
        {
            List<ServiceConnectionGraph> components = new List<ServiceConnectionGraph>();
            HashSet<BranchNode> visitedNodes = new HashSet<BranchNode>();

            // Components come out in the order of their first node in Graph. Nodes already reached
            // by an earlier search are skipped, so each node belongs to exactly one component.
            foreach (var vertex in Graph)
            {
                if (visitedNodes.Contains(vertex))
                {
                    continue;
                }

                ServiceConnectionGraph currentComponent = new ServiceConnectionGraph();
                HashSet<BranchNode> componentNodes = new HashSet<BranchNode>();

                SplitGraphDepthFirstSearch(Graph, vertex, visitedNodes, componentNodes);

                foreach (var node in componentNodes)
                {
                    currentComponent.Graph.Add(node);
                    foreach (var link in node.Links)
                    {
                        // Each link is reached from both of its end nodes, which is harmless
                        // because both writes store the same component Id.
                        link.GraphId = currentComponent.Id;
                    }
                }
                components.Add(currentComponent);
            }

            return components;
        }
        /// <summary>
        /// Recursive depth-first search. Visited and component nodes are recorded before the
        /// membership check, so a node reached through a link but not listed in graph still joins
        /// the component, but its own links are not followed.
        /// </summary>
        private static void SplitGraphDepthFirstSearch(List<BranchNode> graph, BranchNode currentNode, HashSet<BranchNode> visitedNodes, HashSet<BranchNode> componentNodes)
        {
            visitedNodes.Add(currentNode);
            componentNodes.Add(currentNode);

            if (!graph.Contains(currentNode))
            {
                return;
            }

            foreach (var link in currentNode.Links)
            {
                var adjacentNode = link.GetOppositeNode(currentNode);
                if (visitedNodes.Contains(adjacentNode))
                {
                    continue;
                }

                SplitGraphDepthFirstSearch(graph, adjacentNode, visitedNodes, componentNodes);
            }
        }
        /// <summary>
        /// Dead ends, meaning nodes with exactly one link. Isolated nodes with no links and
        /// junctions with two or more links are not candidates, so ProcessMains and
        /// CheckForAttachment consider only the open ends of the route.
        /// </summary>
        public List<BranchNode> GetAllConnectionNodeCandidates()
        {
            var candidates = new List<BranchNode>();
            foreach (var node in Graph)
            {
                if (node.Links.Count == 1)
                {
                    candidates.Add(node);
                }
            }
            return candidates;
        }
        /// <summary>
        /// Tries every dead end of freeBranch against every link of this graph and acts on the
        /// first close pair. The free node is inserted into the matching link, splitting it in two,
        /// and then every free-graph node not already present is absorbed and its links restamped
        /// with this graph's Id. Returns false when no dead end is close to any link, leaving both
        /// graphs unchanged.
        /// </summary>
        public bool CheckForAttachment(ServiceConnectionGraph freeBranch)
        {
            var linkCandidates = freeBranch.GetAllConnectionNodeCandidates();
            var mainGraphLinks = GetGraphLinks();
            foreach (var linkData in linkCandidates)
            {
                foreach (var mainLinkData in mainGraphLinks)
                {
                    // IsBranchClose also returns two distances, which are passed on as the lengths
                    // of the two halves of the split link.
                    if (mainLinkData.Item2.IsBranchClose(linkData, out var dist1, out var dist2))
                    {
                        // The free graph's dead-end node itself becomes the split point, which is
                        // what connects the two graphs.
                        InsertBranchNodeInBranchLink(Id, linkData, mainLinkData.Item2, dist1, dist2);
                        foreach (var node in freeBranch.Graph)
                        {
                            if (Graph.Contains(node))
                            {
                                continue;
                            }
                            Graph.Add(node);
                            foreach (var link in node.Links)
                            {
                                link.GraphId = Id;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Lists each link once, as the node it was first reached from, the link, and the node on
        /// the other end. The order follows Graph and each node's Links list.
        /// </summary>
        public List<(BranchNode, BranchLink, BranchNode)> GetGraphLinks()
        {
            var output = new List < (BranchNode, BranchLink, BranchNode)>();
            var visitedLinks = new HashSet<BranchLink>();
            foreach (var node in Graph)
            {
                foreach (var linkData in node.Links)
                {
                    if (visitedLinks.Contains(linkData))
                    {
                        continue;
                    }
                    output.Add(((node, linkData, linkData.GetOppositeNode(node))));
                    visitedLinks.Add(linkData);
                }
            }
            return output;
        }
        /// <summary>
        /// Replaces one link with two links on the same curve that meet at newBranchNode. The split
        /// parameter is taken from the curve point closest to the new node. For example, a link
        /// spanning parameters 2 to 3 whose closest point lies at 2.4 becomes one link from 2 to
        /// 2.4 and one from 2.4 to 3. The lengths come from the caller, and the bulge and midpoint
        /// are copied from the original link.
        /// </summary>
        private static void InsertBranchNodeInBranchLink(Guid graphId, BranchNode newBranchNode, BranchLink linkData, double startLength, double endLength)
        {
            var nodeA = linkData.NodeA;
            var nodeB = linkData.NodeB;
            if (nodeA == null || nodeB == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                return;
            }

            // Every occurrence of the old link is removed from both end nodes before the new links
            // are added.
            nodeA.Links.RemoveAll(link => link == linkData);
            nodeB.Links.RemoveAll(link => link == linkData);
            if (linkData.CurveObjId.GetObject(OpenMode.ForRead) is not Curve curveData)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageCurveNotFound);
                return;
            }

            var param = curveData.GetParameterAtPoint(curveData.GetClosestPointToProjected(newBranchNode.Location));

            // Both new links carry graphId, so the branch walk of the absorbing graph follows
            // them.
            var linkData1 = new BranchLink(graphId, linkData.LocationA, newBranchNode.Location.ToPoint2d(), linkData.CurveObjId, startLength, linkData.Bulge, linkData.MidPoint, nodeA, newBranchNode, linkData.ParamA, param);
            var linkData2 = new BranchLink(graphId, newBranchNode.Location.ToPoint2d(), linkData.LocationB, linkData.CurveObjId, endLength, linkData.Bulge, linkData.MidPoint, newBranchNode, nodeB, param, linkData.ParamB);

            nodeA.Links.Add(linkData1);
            newBranchNode.Links.Add(linkData1);
            newBranchNode.Links.Add(linkData2);
            nodeB.Links.Add(linkData2);
        }
        /// <summary>
        /// Refreshes the main pipe data from the drawing. The centerline elevation is taken at the
        /// main node's location, which on a sloped main depends on where the lateral connects.
        /// </summary>
        public void UpdateMainPipe(BranchNode mainNode)
        {
            if (MainPipeObjId.GetObject(OpenMode.ForRead) is not Pipe mainPipe)
            {
                Debug.WriteLine("Main pipe not found.");
                return;
            }
            MainPipeCenterElevation = mainPipe.GetElevationAtPoint(mainNode.Location);
            // The inner dimension is stored here, in contrast to the constructor, which copies the
            // saved DiameterOrHeight.
            MainPipeDiameterOrHeight = mainPipe.GetInnerDiameterOrHeight();
            MainPipeWallThickness = mainPipe.WallThickness;
            MainPipeWidth = mainPipe.InnerDiameterOrWidth;
            MainPipeName = mainPipe.Name;
        }
        /// <summary>
        /// Finds the main node by MainNodeId and reports an error when it is not present in Graph.
        /// </summary>
        public void UpdateMainPipe()
        {
            var mainNode = Graph.Where(x => x.Id == MainNodeId).FirstOrDefault();
            if (mainNode == null)
            {
                Utils.WriteErrorMessage(UIStringsAlias.WriteMessageMainPipeNodeNotFound);
                Debug.WriteLine("Unable to find main node.");
                return;
            }
            UpdateMainPipe(mainNode);
        }
        /// <summary>
        /// Debug drawing: one polyline per branch on a layer named Branch_1, Branch_2 and so on,
        /// with color index i and a constant width of 3.
        /// </summary>
        public void DrawDebug(int i)
        {
            int j = 1;
            foreach (var branch in Branches)
            {
                var poly = branch.GetPolyline();
                poly.LayerId = HostApplicationServices.WorkingDatabase.GetLayerId($"Branch_{j}", (short)i);
                poly.ColorIndex = i;
                poly.Closed = false;
                poly.ConstantWidth = 3;
                poly.AddToModelSpace();
                j++;
            }
        }
        /// <summary>
        /// Walks from the main node and appends the branches it finds to Branches. The existing
        /// contents are not cleared. The new branches are appended longest first, so on an empty
        /// list Branches[0] is the branch running from the main node along the longest path.
        /// </summary>
        public void AssignPathsFromMainBranch()
        {
            if (MainNodeId == null)
            {
                return;
            }

            var foundBranches = new List<Branch>();
            var mainNode = Graph.Where(x => x.Id == MainNodeId).FirstOrDefault();
            if (mainNode == null)
            {
                Utils.WriteErrorMessage(UIStringsAlias.WriteMessageMainPipeNodeNotFound);
                Debug.WriteLine("Unable to find main node.");
                return;
            }
            // The first branch starts at the main node. The visited-link set is shared by the
            // whole walk, so every link is given to exactly one branch even when the links form a
            // loop.
            FindBranches(mainNode, new Branch(mainNode), new HashSet<BranchLink>(), foundBranches);
            foreach (var b in foundBranches)
            {
                b.UpdateLength();
            }
            foreach (var b in foundBranches.OrderByDescending(x => x.Length))
            {
                Branches.Add(b);
            }
        }
        /// <summary>
        /// Recursive walk that assigns branch ids to links. On a plain run of links the current
        /// branch continues. At a dead end the branch is finished. At a junction each outgoing link
        /// starts a child branch, the longest child is folded into the current branch, and the
        /// other children are kept as separate branches. For example, with main node M, a link M–J,
        /// and two runs from J of lengths 10 and 4, the 10 run takes M's branch id and the 4 run
        /// becomes its own branch.
        /// </summary>
        private void FindBranches(BranchNode currentNode, Branch currentBranch, HashSet<BranchLink> visitedLinks, List<Branch> foundBranches)
        {
            // Only unvisited links stamped with this graph's Id count, so the number found decides
            // whether the node is a dead end (0), part of a run (1), or a junction (2 or more).
            var links = currentNode.Links.Where(link => !visitedLinks.Contains(link) && link.GraphId == Id).ToList();
            switch (links.Count)
            {
                case 0:
                    currentBranch.UpdateLength();
                    foundBranches.Add(currentBranch);
                    break;
                case 1:
                    {
                        links[0].BranchId = currentBranch.Id;
                        visitedLinks.Add(links[0]);
                        FindBranches(links[0].GetOppositeNode(currentNode), currentBranch, visitedLinks, foundBranches);
                        break;
                    }
                default:
                    {
                        var newBranches = new List<Branch>();
                        foreach (var link in links)
                        {
                            var newBranch = new Branch(currentNode);
                            link.BranchId = newBranch.Id;
                            visitedLinks.Add(link);
                            FindBranches(link.GetOppositeNode(currentNode), newBranch, visitedLinks, newBranches);
                        }
                        var newBranchesSorted = newBranches.OrderByDescending(x => x.Length).ToList();
                        // Rewrites the branch id of the longest child's links, starting from the
                        // junction node, to the current branch's id. The child's Branch object
                        // itself is dropped, and only its links carry on under the current branch.
                        newBranchesSorted[0].StartNode.AdjustBranchIds(new HashSet<Guid>(), newBranchesSorted[0].Id, currentBranch.Id);
                        foundBranches.AddRange(newBranchesSorted.Skip(1));
                        // The length is refreshed after the merge, so the current branch is added
                        // to the results with its extended length.
                        currentBranch.UpdateLength();
                        foundBranches.Add(currentBranch);
                        break;
                    }
            }
        }
        /// <summary>
        /// Repeats the main-branch walk while reusing existing Branch objects. Each found branch is
        /// tagged true when new and false when it already existed. Existing branches that are not
        /// found again are removed, and their custom parts move to the longest branch. New branches
        /// are added, and the list is re-sorted longest first.
        /// </summary>
        public void UpdatePathsFromMainBranch()
        {
            if (MainNodeId == null)
            {
                return;
            }
            var newAndExistingBranches = new List<(bool, Branch)>();
            var mainNode = Graph.Where(x => x.Id == MainNodeId).FirstOrDefault();
            if (mainNode == null)
            {
                Utils.WriteErrorMessage(UIStringsAlias.WriteMessageMainPipeNodeNotFound);
                Debug.WriteLine("Unable to find main node.");
                return;
            }
            // Reuses the existing branch that starts at the main node, tagged false, or creates
            // one tagged true when none exists.
            var startBranch = Branches
                .Where(x => x.StartNode.Id == mainNode.Id)
                .Select(x => (false, x))
                .DefaultIfEmpty((true, new Branch(mainNode)))
                .FirstOrDefault();
            FindUpdateBranches(mainNode, startBranch, new HashSet<BranchLink>(), newAndExistingBranches);
            foreach (var b in newAndExistingBranches)
            {
                var isNew = b.Item1;
                var branch = b.Item2;
                branch.UpdateLength();
            }

            var customParts = new List<CustomPart>();
            var existFoundBranchIds = newAndExistingBranches.Where(b => b.Item1 == false).Select(x => x.Item2.Id);
            // Existing branches that the walk did not record as existing are dropped. Their custom
            // parts are collected first so they are not lost.
            var removeBranches = Branches.Where(b => !existFoundBranchIds.Contains(b.Id)).ToList();
            foreach (var branch in removeBranches)
            {
                customParts.AddRange(branch.CustomParts);
                Branches.Remove(branch);
            }
            foreach (var b in newAndExistingBranches.Where(x => x.Item1))
            { 
                var isNew = b.Item1;
                var branch = b.Item2;
                Branches.Add(branch);
            }

            // The walk always records its start branch, so Branches is non-empty here and index 0
            // is the longest branch after sorting.
            Branches.Sort((x, y) => y.Length.CompareTo(x.Length));
            // Custom parts from removed branches are placed on the new main branch.
            Branches[0].CustomParts.AddRange(customParts);
            Utils.WriteDebugMessage("BranchLengths: " + string.Join("\t", Branches.Select(x => x.Length)));
        }
        /// <summary>
        /// Version of FindBranches that tags each branch as new or existing. At a junction, the
        /// branch for each outgoing link is looked up by start node only. When a branch already
        /// starts at the junction, every outgoing link gets that same object; otherwise each link
        /// gets its own new Branch.
        /// </summary>
        private void FindUpdateBranches(BranchNode currentNode, (bool, Branch) currentBranch, HashSet<BranchLink> visitedLinks, List<(bool, Branch)> newAndExistingBranches)
        {
            var links = currentNode.Links.Where(link => !visitedLinks.Contains(link) && link.GraphId == Id).ToList();
            switch (links.Count)
            {
                case 0:
                    currentBranch.Item2.UpdateLength();
                    newAndExistingBranches.Add(currentBranch);
                    break;
                case 1:
                    {
                        links[0].BranchId = currentBranch.Item2.Id;
                        visitedLinks.Add(links[0]);
                        FindUpdateBranches(links[0].GetOppositeNode(currentNode), currentBranch, visitedLinks, newAndExistingBranches);
                        break;
                    }
                default:
                    {
                        var newAndExistingBranches2 = new List<(bool, Branch)>();
                        foreach (var link in links)
                        {
                            var startBranch = Branches
                                .Where(x => x.StartNode.Id == currentNode.Id)
                                .Select(x => (false, x))
                                .DefaultIfEmpty((true, new Branch(currentNode)))
                                .FirstOrDefault();

                            link.BranchId = startBranch.Item2.Id;
                            visitedLinks.Add(link);
                            FindUpdateBranches(link.GetOppositeNode(currentNode), startBranch, visitedLinks, newAndExistingBranches2);
                        }
                        // The children are ordered by length so that the longest one can be folded
                        // into the current branch, as in FindBranches.
                        var newAndExistingBranches2Sorted = newAndExistingBranches2.OrderByDescending(x => x.Item2.Length).ToList();
                        var (isNew0, branch0) = newAndExistingBranches2Sorted[0];
                        // The branch returned is not the currentBranch
                        // The current branch ID was reused for a new branch
                        // Assign id to a new guid like the every other branch that wasn;t the same as the currentBranch
                        if (branch0.Id != currentBranch.Item2.Id)
                        {
                            var (isNew1, branch1) = newAndExistingBranches2Sorted.Where(b => b.Item2.Id == currentBranch.Item2.Id).FirstOrDefault();
                            branch1?.StartNode.AdjustBranchIds(new HashSet<Guid>(), branch1.Id, Guid.NewGuid());
                        }
                        // The longest child's links are renamed to the current branch's id. This
                        // follows the reassignment above, so the current id ends up on exactly one
                        // child.
                        branch0.StartNode.AdjustBranchIds(new HashSet<Guid>(), branch0.Id, currentBranch.Item2.Id);
                        // All children except the longest are recorded with their own flags, and
                        // then the current branch is recorded with its original flag.
                        newAndExistingBranches.AddRange(newAndExistingBranches2Sorted.Skip(1));
                        newAndExistingBranches.Add(currentBranch);

                        break;
                    }
            }
        }
        /// <summary>
        /// Records the surface elevation at every node and has every link, each visited once,
        /// sample the surface. With a null surface nothing changes and any earlier elevations
        /// remain.
        /// </summary>
        public void AssignElevations(TinSurface surface)
        {
            if (surface == null)
            {
                return;
            }
            var visitedLinks = new HashSet<BranchLink>();
            foreach (var node in Graph)
            {
                node.SurfaceElevation = surface.GetSurfaceElevationAtPoint(node.Location);
                foreach (var link in node.Links)
                {
                    if (visitedLinks.Contains(link))
                    {
                        continue;
                    }
                    visitedLinks.Add(link);
                    link.GetSurfaceElevations(surface);
                }
            }
        }
        /// <summary>
        /// Evaluates a template against this graph without changing the drawing and returns the
        /// values that rule sets test. Returns null when there are no branches. The depth is the
        /// start surface elevation minus the outside top of the main pipe. For example, a surface
        /// at 100, a center at 97, a height of 0.3 and a wall of 0.05 give a top of 97.2 and a
        /// depth of 2.8.
        /// </summary>
        public ZalteVia.ViewModels.Settings.RuleSets.TestValues GetTestValues(VmTemplateBase template, ObjectId tinSurfaceObjId, List<ElementBase> potentialConflicts)
        {
            if (Branches.Count == 0)
            {
                return null;
            }
            // An invalid surface id gives a null surface, so AssignElevations does nothing and the
            // start surface elevation keeps whatever value the node already had.
            var surface = tinSurfaceObjId.IsValid() ? tinSurfaceObjId.GetObject(OpenMode.ForRead) as TinSurface : null;
            AssignElevations(surface);
            var startSurfaceElev = Branches[0].StartNode.SurfaceElevation;
            var testValues = new ZalteVia.ViewModels.Settings.RuleSets.TestValues()
            {
                Length = Branches[0].Length,
                SurfaceElevation = startSurfaceElev,
                Depth = startSurfaceElev - (MainPipeCenterElevation + MainPipeDiameterOrHeight / 2 + MainPipeWallThickness),
                MainPipeCenterElevation = MainPipeCenterElevation,
            };
            // These start at extreme sentinels. If no segment updates them, the sentinels are what
            // the test values receive.
            var minCover = double.MaxValue;
            var maxCover = double.MinValue;
            // Filled by the cover calculations with, for each pipe piece, a 3D curve, a second 3D
            // curve and a plan polyline. The conflict check reads them, and the finally block
            // disposes of them whether the calculation succeeds or throws.
            var pipeCurves = new List<(Curve3d, Curve3d, Polyline)>();
            try
            {
                switch (template)
                {
                    case VmTemplateElevation tempElev:
                        {
                            // The wall thickness and inner size of the selected pipe part, or
                            // zeros when no part size is chosen.
                            var (pipeWallThickness, pipeInnerDiameterOrHeight) = tempElev.PipeSelect.PartSize != null ? ServiceConnectionsLinkingService.GetPartSizeDimensions(tempElev.PipeSelect.PartSize) : (0, 0);
                            var startTopPipeElev = tempElev.GetStartTopPipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness, pipeInnerDiameterOrHeight, pipeWallThickness, out var _);
                            // The slope is the rise from the start crown to the template elevation
                            // over the main branch length. For example, an elevation of 98.5, a
                            // start crown of 98.0 and a length of 50 give 0.01. Branches[0].Length
                            // must be non-zero for this to be finite.
                            var slope = (tempElev.Elevation - startTopPipeElev) / testValues.Length;

                            Utils.WriteDebugMessage($"Elev_Crown: {startTopPipeElev:0.000} Slope: {slope:0.000000}");
                            // The pipe height passed on is the outside height: the inner size plus
                            // two wall thicknesses.
                            UpdateMinMaxCoverBySlope(startTopPipeElev, slope, ref minCover, ref maxCover, pipeCurves, pipeInnerDiameterOrHeight + pipeWallThickness * 2, surface);
                            GetConflictsTestValues(template.ConflictParams, pipeCurves, potentialConflicts, out var minVertConflictAbove, out var minVertConflictBelow);
                            testValues.ConflictAbove = minVertConflictAbove;
                            testValues.ConflictBelow = minVertConflictBelow;
                            testValues.MinimumCover = minCover;
                            testValues.MaximumCover = maxCover;
                            Utils.WriteDebugMessage($"TestValues_Elev: {template.Name} {testValues.ToDebugString()}");
                            break;
                        }
                    case VmTemplateSlope tempSlope:
                        {
                            var (pipeWallThickness, pipeInnerDiameterOrHeight) = tempSlope.PipeSelect.PartSize != null ? ServiceConnectionsLinkingService.GetPartSizeDimensions(tempSlope.PipeSelect.PartSize) : (0, 0);
                            var startTopPipeElev = tempSlope.GetStartTopPipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness, pipeInnerDiameterOrHeight, pipeWallThickness, out var _);

                            Utils.WriteDebugMessage($"Slope_Crown: {startTopPipeElev:0.000} Slope: {tempSlope.Slope:0.000000}");
                            // The slope template stores a percentage, so dividing by 100 gives the
                            // same ratio form as the elevation case. For example, 2 becomes 0.02.
                            UpdateMinMaxCoverBySlope(startTopPipeElev, tempSlope.Slope / 100, ref minCover, ref maxCover, pipeCurves, pipeInnerDiameterOrHeight + pipeWallThickness * 2, surface);
                            GetConflictsTestValues(template.ConflictParams, pipeCurves, potentialConflicts, out var minVertConflictAbove, out var minVertConflictBelow);
                            testValues.ConflictAbove = minVertConflictAbove;
                            testValues.ConflictBelow = minVertConflictBelow;
                            testValues.MinimumCover = minCover;
                            testValues.MaximumCover = maxCover;
                            Utils.WriteDebugMessage($"TestValues_Slope: {template.Name} {testValues.ToDebugString()}");
                            break;
                        }
                    // Custom templates are evaluated part by part along the main branch polyline,
                    // and each part's cover extremes are folded into the overall minimum and
                    // maximum. The processed-id list is handed to every part's evaluation and
                    // checked before each part, so any part id added there is skipped later.
                    case VmTemplateCustom tempCustom:
                        {
                            var mainBranch = Branches[0];
                            mainBranch.StartCenterlinePipeElevation = tempCustom.GetStartCenterlinePipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness);
                            var conflictIds = new Dictionary<Guid, CustomPart>();
                            var processedPartIds = new List<Guid>();
                            // The temporary polyline of the main branch is disposed of when the
                            // block ends.
                            using (var poly = mainBranch.GetPolyline())
                            {
                                testValues.MinimumCover = double.MaxValue;
                                testValues.MaximumCover = double.MinValue;
                                foreach (var part in tempCustom.Parts)
                                {
                                    if (processedPartIds.Contains(part.Id))
                                    {
                                        continue;
                                    }
                                    var newPart = new CustomPart(part);
                                    var minCoverPart = double.MaxValue;
                                    var maxCoverPart = double.MinValue;
                                    newPart.TryGetMinMaxCoverPart(Id, poly, mainBranch, tempCustom.StructureIntermediateSelect, tinSurfaceObjId, ref conflictIds, tempCustom, processedPartIds, ref minCoverPart, ref maxCoverPart, template.ConflictParams, MainPipeObjId, new List<ObjectId>(), pipeCurves, surface);
                                    if (minCoverPart < testValues.MinimumCover)
                                    {
                                        testValues.MinimumCover = minCoverPart;
                                    }
                                    if (maxCoverPart > testValues.MaximumCover)
                                    {
                                        testValues.MaximumCover = maxCoverPart;
                                    }
                                }
                            }
                            GetConflictsTestValues(template.ConflictParams, pipeCurves, potentialConflicts, out var minVertConflictAboveCustom, out var minVertConflictBelowCustom);
                            testValues.ConflictAbove = minVertConflictAboveCustom;
                            testValues.ConflictBelow = minVertConflictBelowCustom;
                            Utils.WriteDebugMessage($"TestValues_Custom: {template.Name} {testValues.ToDebugString()}");
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                Utils.WriteErrorMessage(ex);
            }
            finally
            {
                foreach (var (curveElev, curveSurf, curvePoly) in pipeCurves)
                {
                    if (curveElev != null && !curveElev.IsDisposed)
                    {
                        curveElev.Dispose();
                    }
                    if (curveSurf != null && !curveSurf.IsDisposed)
                    {
                        curveSurf.Dispose();
                    }
                    if (curvePoly != null && !curvePoly.IsDisposed)
                    {
                        curvePoly.Dispose();
                    }
                }
            }
            return testValues;
        }
        /// <summary>
        /// Starts from the main branch's start node and follows the main branch's id, accumulating
        /// cover extremes and pipe curves for that branch only.
        /// </summary>
        private void UpdateMinMaxCoverBySlope(double startTopElev, double slope, ref double minCover, ref double maxCover, List<(Curve3d, Curve3d, Polyline)> pipeCurves, double pipeHeight, TinSurface tinSurface)
        {
            Branches[0].StartNode.UpdateMinMaxCoverBySlope(new HashSet<Guid>(), Branches[0].Id, startTopElev, slope, ref minCover, ref maxCover, pipeCurves, pipeHeight, tinSurface);
        }
        /// <summary>
        /// Finds the smallest vertical clearances between the pipe curves and enabled conflict
        /// elements. A pair is examined only when the conflict edge crosses the pipe piece in plan.
        /// The closest points to the two 3D curves of that piece decide whether the gap counts as
        /// above, as below, or as a clash. Both results stay at double.MaxValue when nothing
        /// crosses.
        /// </summary>
        private static void GetConflictsTestValues(VmConflictParameters conflictParams, List<(Curve3d, Curve3d, Polyline)> pipeCurves, List<ElementBase> potentialConflicts, out double minVertConflictAbove, out double minVertConflictBelow)
        {
            minVertConflictAbove = double.MaxValue;
            minVertConflictBelow = double.MaxValue;
            // && binds tighter than ||, so each conflict type is kept only when its own setting is
            // on.
            var potSubList = potentialConflicts
                .Where(c => c.ConflictType == ServiceConnectionConflictStatus.Gravity && conflictParams.UseGravityNetworks
                    || c.ConflictType == ServiceConnectionConflictStatus.Pressure && conflictParams.UsePressureNetworks
                    || c.ConflictType == ServiceConnectionConflictStatus.FeatureLine && conflictParams.UseFeatureLines
                    || c.ConflictType == ServiceConnectionConflictStatus.Polyline3D && conflictParams.UsePolyline3d)
                .ToList();
            // Check for vert conflicts
            if (potSubList.Count == 0)
            {
                return;
            }

            foreach (var conflictElem in potSubList)
            {
                var conflictEdges = conflictElem.GetEdges();
                foreach (var (edge3d, poly) in conflictEdges)
                {
                    using (var curve1 = poly.GetCurve())
                    {
                        using (var collider1 = edge3d.GetCurve3d())
                        {
                            foreach (var (curveElev, curveSurf, polyline) in pipeCurves)
                            {
                                // The plan-view intersection acts as a filter, so vertical
                                // clearance is measured only where the lateral and the conflict
                                // actually cross on the plan.
                                var intersectionPoints = curve1.GetIntersectionPoints(polyline);
                                if (intersectionPoints.Count == 0)
                                {
                                    continue;
                                }
                                if (collider1 == null)
                                {
                                    continue;
                                }

                                collider1.GetClosestPointTo(curveElev, out var curveElevPoint0, out var curveElevPoint1);
                                collider1.GetClosestPointTo(curveSurf, out var curveSurfPoint0, out var curveSurfPoint1);
                                // When the first closest point to the first curve is at or below
                                // the second, the difference counts toward the above result.
                                // Otherwise the second curve is tested in the opposite direction
                                // for the below result.
                                if (curveElevPoint0.Z.IsLessThanOrEqual(curveElevPoint1.Z))
                                {
                                    var diff = Math.Abs(curveElevPoint0.Z - curveElevPoint1.Z);
                                    if (diff < minVertConflictAbove)
                                    {
                                        minVertConflictAbove = diff;
                                    }
                                }
                                else if (curveSurfPoint0.Z.IsGreaterThanOrEqual(curveSurfPoint1.Z))
                                {
                                    var diff = Math.Abs(curveSurfPoint0.Z - curveSurfPoint1.Z);
                                    if (diff < minVertConflictBelow)
                                    {
                                        minVertConflictBelow = diff;
                                    }
                                }
                                else
                                {
                                    // Neither test held, so a clash is reported: both clearances
                                    // become 0 and the method returns, skipping every remaining
                                    // pair.
                                    minVertConflictAbove = 0;
                                    minVertConflictBelow = 0;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Queries the drawing's conflict tree with the graph's plan envelope, excluding the given
        /// network and the main pipe, and keeps pipe elements plus 3D segments whose object id is
        /// valid.
        /// </summary>
        public List<ElementBase> GetLongitudePotentialConflicts(ObjectId networkId)
        {
            var tree = ConflictDWGManager.GetConflictTree(HostApplicationServices.WorkingDatabase);
            var potentialConflicts = tree.Query(GetEnvelope(), new(), networkId, ObjectId.Null, MainPipeObjId) // so it doesn't test itself
                .Where(e => e is ElementPipe || (e is ElementSegment3d && e.ObjId.IsValid()))
                .ToList();
            return potentialConflicts;
        }
        /// <summary>
        /// Creates the connection in the drawing for the template's type. It sets the main branch's
        /// start elevation, builds the matching view model, has each branch create or update its
        /// pipes and structures, mirrors nodes and branches into the view model, and returns the
        /// curve ids to watch. With no branches, or a template of another type, it returns null and
        /// the out list is null.
        /// </summary>
        public VmServiceConnectionBase CreateServiceConnection(VmServiceConnectionsSetting vmSetting, VmRuleSet vmRuleSet, VmTemplateBase template, Network lateralNetwork, ObjectId surfObjId, List<ObjectId> visitedConflictObjIds, out List<ObjectId> curveObjIdsToWatch)
        {
            if (Branches.Count == 0)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreateServiceNoBranches);
                curveObjIdsToWatch = null;
                return null;
            }

            switch (template)
            {
                case VmTemplateElevation tempElev:
                    {
                        var (pipeWallThickness, pipeInnerDiameterOrHeight) = tempElev.PipeSelect.PartSize != null ? ServiceConnectionsLinkingService.GetPartSizeDimensions(tempElev.PipeSelect.PartSize) : (0, 0);
                        // Only the main branch's start node gets an elevation from the main pipe
                        // here, and the branches are then processed in list order, main branch
                        // first.
                        Branches[0].StartNode.PipeCenterlineElevation = tempElev.GetStartCenterlinePipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness);
                        var vmServConn = new VmServiceConnectionElevation(new ServiceConnectionService(), vmSetting, vmRuleSet, tempElev, lateralNetwork.ObjectId.ToAcadObjectId(), surfObjId.ToAcadObjectId())
                        {
                            Id = Id,
                            Name = Name,
                            MainNodeId = MainNodeId,
                            Branches = new System.Collections.ObjectModel.ObservableCollection<VmBranch>(),
                            PipeMain = new VmPipeMain
                            {
                                DiameterOrHeight = MainPipeDiameterOrHeight,
                                ElevationCenterline = MainPipeCenterElevation,
                                Name = MainPipeName,
                                PipeObjectId = MainPipeObjId.ToAcadObjectId(),
                                WallThickness = MainPipeWallThickness,
                                Width = MainPipeWidth,
                                NetworkObjectId = MainNetworkObjId.ToAcadObjectId(),
                            },
                            Elevation = tempElev.Elevation,
                            ConflictParams = new VmConflictParameters(tempElev.ConflictParams),
                        };
                        foreach (var branch in Branches)
                        {
                            // The per-branch slope is a percentage from the branch's start
                            // centerline to the template elevation. For example, an elevation of
                            // 99, a start of 98 and a length of 40 give 2.5.
                            var slope = (tempElev.Elevation - branch.StartNode.PipeCenterlineElevation) / branch.Length * 100;
                            branch.UpdateOrCreateBranch(Id, tempElev.StructureStartSelect, tempElev.StructureEndSelect, tempElev.StructureIntermediateSelect, tempElev.PipeSelect, lateralNetwork, slope, tempElev.ConflictParams, MainPipeObjId, visitedConflictObjIds, vmServConn);
                        }

                        var nodes = new List<VmBranchNode>();
                        var linksDict = new Dictionary<Guid, VmBranchLink>();
                        // The same node list and link dictionary are used for every node
                        // conversion and are then handed to the branch conversion, so branch view
                        // models refer to the converted node and link view models.
                        var vmNodes = Graph.Select(n => n.ToVmBranchNode(nodes, linksDict)).ToList();

                        vmServConn.Branches.AddRange(Branches.Select(x => x.ToVmBranch(vmNodes, linksDict, vmServConn)));
                        vmServConn.Graph.AddRange(vmNodes);
                        vmServConn.Conflicts.AddRange(vmServConn.Branches.SelectMany(x => x.Conflicts));

                        var eServiceConn = new MServiceConnectionElevation(vmServConn);
                        // The connection model is serialized and stored in the drawing under a key
                        // made from the prefix and the graph Id.
                        CommandDefault.WriteDrawingLongString($"ServiceConnElevKey{Id}", eServiceConn.ToXML());

                        // One id per link. Several links from the same polyline share a curve id,
                        // so the list can contain repeats.
                        curveObjIdsToWatch = Branches.SelectMany(b => b.GetBranchLinks().Select(l => l.CurveObjId)).ToList();
                        return vmServConn;
                    }
                case VmTemplateSlope tempSlope:
                    {
                        var (pipeWallThickness, pipeInnerDiameterOrHeight) = tempSlope.PipeSelect.PartSize != null ? ServiceConnectionsLinkingService.GetPartSizeDimensions(tempSlope.PipeSelect.PartSize) : (0, 0);
                        Branches[0].StartNode.PipeCenterlineElevation = tempSlope.GetStartCenterlinePipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness);
                        var vmServConn = new VmServiceConnectionSlope(new ServiceConnectionService(), vmSetting, vmRuleSet, tempSlope, lateralNetwork.ObjectId.ToAcadObjectId(), surfObjId.ToAcadObjectId())
                        {
                            Id = Id,
                            MainNodeId = MainNodeId,
                            Branches = new System.Collections.ObjectModel.ObservableCollection<VmBranch>(),
                            PipeMain = new VmPipeMain
                            {
                                DiameterOrHeight = MainPipeDiameterOrHeight,
                                ElevationCenterline = MainPipeCenterElevation,
                                Name = MainPipeName,
                                PipeObjectId = MainPipeObjId.ToAcadObjectId(),
                                WallThickness = MainPipeWallThickness,
                                Width = MainPipeWidth,
                                NetworkObjectId = MainNetworkObjId.ToAcadObjectId(),
                            },
                            Slope = tempSlope.Slope,
                            ConflictParams = new VmConflictParameters(tempSlope.ConflictParams),
                        };
                        foreach (var branch in Branches)
                        {
                            // Every branch uses the template's fixed slope, unlike the elevation
                            // case, where the slope is computed per branch.
                            branch.UpdateOrCreateBranch(Id, tempSlope.StructureStartSelect, tempSlope.StructureEndSelect, tempSlope.StructureIntermediateSelect, tempSlope.PipeSelect, lateralNetwork, tempSlope.Slope, tempSlope.ConflictParams, MainPipeObjId, visitedConflictObjIds, vmServConn);
                        }

                        var nodes = new List<VmBranchNode>();
                        var linksDict = new Dictionary<Guid, VmBranchLink>();
                        var vmNodes = Graph.Select(n => n.ToVmBranchNode(nodes, linksDict)).ToList();

                        vmServConn.Branches.AddRange(Branches.Select(x => x.ToVmBranch(vmNodes, linksDict, vmServConn)));
                        vmServConn.Graph.AddRange(vmNodes);
                        vmServConn.Conflicts.AddRange(vmServConn.Branches.SelectMany(x => x.Conflicts));

                        curveObjIdsToWatch = Branches.SelectMany(b => b.GetBranchLinks().Select(l => l.CurveObjId)).ToList();
                        return vmServConn;
                    }
                // Custom templates are built part by part along the main branch polyline. Each
                // created part is attached to the main branch, and part ids marked as processed by
                // earlier parts are skipped.
                case VmTemplateCustom tempCustom:
                    {
                        var mainBranch = Branches[0];
                        mainBranch.StartCenterlinePipeElevation = tempCustom.GetStartCenterlinePipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness);
                        var conflictIds = new Dictionary<Guid, CustomPart>();
                        var processedPartIds = new List<Guid>();
                        var vmServConnCustom = new VmServiceConnectionCustom(new ServiceConnectionService(), vmSetting, vmRuleSet, tempCustom, lateralNetwork.ObjectId.ToAcadObjectId(), surfObjId.ToAcadObjectId())
                        {
                            Id = Id,
                            Name = Name,
                            MainNodeId = MainNodeId,
                            PipeMain = new VmPipeMain
                            {
                                DiameterOrHeight = MainPipeDiameterOrHeight,
                                ElevationCenterline = MainPipeCenterElevation,
                                Name = MainPipeName,
                                PipeObjectId = MainPipeObjId.ToAcadObjectId(),
                                WallThickness = MainPipeWallThickness,
                                Width = MainPipeWidth,
                                NetworkObjectId = MainNetworkObjId.ToAcadObjectId(),
                            },
                            ConflictParams = new VmConflictParameters(tempCustom.ConflictParams)
                        };
                        using (var poly = mainBranch.GetPolyline())
                        {
                            foreach (var part in tempCustom.Parts)
                            {
                                CustomPart newPart;
                                if (processedPartIds.Contains(part.Id))
                                {
                                    continue;
                                }
                                newPart = new CustomPart(part);
                                newPart.TryCreateOrUpdatePart(Id, lateralNetwork, poly, mainBranch, tempCustom.StructureIntermediateSelect, surfObjId, ref conflictIds, tempCustom, processedPartIds, tempCustom.ConflictParams, MainPipeObjId, visitedConflictObjIds, vmServConnCustom);
                                mainBranch.CustomParts.Add(newPart);
                            }
                        }
                        var nodes = new List<VmBranchNode>();
                        var linksDict = new Dictionary<Guid, VmBranchLink>();
                        var vmNodes = Graph.Select(n => n.ToVmBranchNode(nodes, linksDict)).ToList();

                        // Here the branch collection is replaced as a whole rather than filled in
                        // place.
                        vmServConnCustom.Branches = new System.Collections.ObjectModel.ObservableCollection<VmBranch>(Branches.Select(x => x.ToVmBranch(vmNodes, linksDict, vmServConnCustom)));
                        vmServConnCustom.Graph.AddRange(vmNodes);
                        vmServConnCustom.Conflicts.AddRange(vmServConnCustom.Branches.SelectMany(x => x.Conflicts));

                        curveObjIdsToWatch = Branches.SelectMany(b => b.GetBranchLinks().Select(l => l.CurveObjId)).ToList();
                        return vmServConnCustom;
                    }
            }
            curveObjIdsToWatch = null;
            return null;
        }
        /// <summary>
        /// Brings an existing connection up to date after edits. It detects moved or changed
        /// curves, can re-find the main pipe, refreshes the main pipe data, rebuilds the branches
        /// for the connection's template, refreshes the view model, and stores the model XML again.
        /// The lateral network is opened for write, and the method stops first if that fails.
        /// </summary>
        public void UpdateServiceConnection(VmServiceConnectionBase serviceConn, bool checkMainPipe)
        {
            if (!(serviceConn.LateralNetworkObjId.ToObjectId().TryGetForWrite() is Network lateralNetwork))
            {
                Utils.WriteErrorMessage("Unable to find the lateral network or the lateral network is on a locked layer.");
                return;
            }
            // This must run before the main node lookup because it can delete nodes, append new
            // segments and re-run the branch assignment.
            CheckBranchLinksForMovedNodes();
            if (checkMainPipe && serviceConn.PipeMain != null)
            {
                // This may move MainNodeId and the main pipe ids to the first dead-end node found
                // close enough to any pipe of the main network.
                ProcessMains(serviceConn.PipeMain.NetworkObjectId.ToObjectId());
            }
            var modVisitedConflictObjIds = new List<ObjectId>();
            var mainNode = Graph.Where(x => x.Id == MainNodeId).FirstOrDefault();
            if (mainNode == null)
            {
                Utils.WriteErrorMessage(UIStringsAlias.WriteMessageMainPipeNodeNotFound);
                Debug.WriteLine("Unable to find main node.");
                return;
            }
            // When the main node is flagged as moved, its crossing with the current main pipe is
            // checked again before the main pipe data is refreshed.
            if (mainNode.HasMoved)
            {
                WriteLinksToCommandLine("MainNode.HasMoved_");
                mainNode.CheckMainForCrossing(MainPipeObjId.GetObject(OpenMode.ForRead) as Pipe);
                WriteLinksToCommandLine("MainNode.Test");
            }
            // The main pipe data is refreshed at the main node before any start elevation is
            // derived from it.
            UpdateMainPipe(mainNode);

            switch (serviceConn)
            {
                case VmServiceConnectionElevation vmServConnElev:
                    {
                        if (vmServConnElev.Template is not VmTemplateElevation tempElev)
                        {
                            Utils.WriteErrorMessage(UIStringsAlias.WriteMessageTemplateTypeMismatch);
                            return;
                        }
                        var (pipeWallThickness, pipeInnerDiameterOrHeight) = tempElev.PipeSelect.PartSize != null ? ServiceConnectionsLinkingService.GetPartSizeDimensions(tempElev.PipeSelect.PartSize) : (0, 0);
                        Branches[0].StartNode.PipeCenterlineElevation = vmServConnElev.Template.GetStartCenterlinePipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness);
                        foreach (var branch in Branches)
                        {
                            var slope = (vmServConnElev.Elevation - branch.StartNode.PipeCenterlineElevation) / branch.Length * 100;
                            // Each branch's rebuild is wrapped between reading and setting its
                            // profile view ids.
                            branch.GetProfileViewObjIds();
                            branch.UpdateOrCreateBranch(Id, tempElev.StructureStartSelect, tempElev.StructureEndSelect, tempElev.StructureIntermediateSelect, tempElev.PipeSelect, lateralNetwork, slope, vmServConnElev.ConflictParams, MainPipeObjId, modVisitedConflictObjIds, vmServConnElev);
                            branch.SetProfileViewObjIds();
                        }
                        // The view model is rebuilt from the graph before serialization, so the
                        // stored XML matches the updated branches.
                        UpdateVmServiceConnectionBase(serviceConn); 
                        var eServiceConn = new MServiceConnectionElevation(vmServConnElev);
                        // The same key as in CreateServiceConnection, so the stored record for
                        // this Id is overwritten. The slope and custom cases use the same key
                        // prefix.
                        CommandDefault.WriteDrawingLongString($"ServiceConnElevKey{Id}", eServiceConn.ToXML());
                        break;
                    }
                case VmServiceConnectionSlope vmServConnSlope:
                    {
                        if (vmServConnSlope.Template is not VmTemplateSlope tempSlope)
                        {
                            Utils.WriteErrorMessage(UIStringsAlias.WriteMessageTemplateTypeMismatch);
                            return;
                        }
                        var (pipeWallThickness, pipeInnerDiameterOrHeight) = tempSlope.PipeSelect.PartSize != null ? ServiceConnectionsLinkingService.GetPartSizeDimensions(tempSlope.PipeSelect.PartSize) : (0, 0);
                        Branches[0].StartNode.PipeCenterlineElevation = vmServConnSlope.Template.GetStartCenterlinePipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness);
                        foreach (var branch in Branches)
                        {
                            branch.GetProfileViewObjIds();
                            branch.UpdateOrCreateBranch(Id, tempSlope.StructureStartSelect, tempSlope.StructureEndSelect, tempSlope.StructureIntermediateSelect, tempSlope.PipeSelect, lateralNetwork, vmServConnSlope.Slope, vmServConnSlope.ConflictParams, MainPipeObjId, modVisitedConflictObjIds, vmServConnSlope);
                            branch.SetProfileViewObjIds();
                        }
                        UpdateVmServiceConnectionBase(serviceConn);
                        var eServiceConn = new MServiceConnectionSlope(vmServConnSlope);
                        CommandDefault.WriteDrawingLongString($"ServiceConnElevKey{Id}", eServiceConn.ToXML());
                        break;
                    }
                case VmServiceConnectionCustom vmServConnCustom:
                    {
                        if (vmServConnCustom.Template is not VmTemplateCustom tempCustom)
                        {
                            Utils.WriteErrorMessage(UIStringsAlias.WriteMessageTemplateTypeMismatch);
                            return;
                        }
                        var modMainBranch = Branches[0];
                        modMainBranch.GetProfileViewObjIds();
                        modMainBranch.StartCenterlinePipeElevation = tempCustom.GetStartCenterlinePipeElevation(MainPipeCenterElevation, MainPipeDiameterOrHeight, MainPipeWallThickness);
                        Utils.WriteDebugMessage(string.Join("\t", "MainBranchId", modMainBranch.Id, "\nGraphId", this.Id));
                        var conflictCustomPartIds = new Dictionary<Guid, CustomPart>();
                        var processedPartIds = new List<Guid>();
                        // Parts no longer present in the template are deleted and removed from the
                        // main branch before the remaining parts are processed.
                        var currentTemplatePartIds = tempCustom.Parts.Select(p => p.Id);
                        var removeCustomParts = modMainBranch.CustomParts.Where(x => !currentTemplatePartIds.Contains(x.PartId)).ToList();
                        foreach (var part in removeCustomParts)
                        {
                            part.Delete();
                            modMainBranch.CustomParts.Remove(part);
                        }
                        using (var poly = modMainBranch.GetPolyline())
                        {
                            // A zero-length main branch stops the update before the view model is
                            // refreshed or anything is stored.
                            if (poly.Length == 0)
                            {
                                Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToProcessUpdate, vmServConnCustom.Name);
                                return;
                            }
                            foreach (var part in tempCustom.Parts)
                            {
                                if (processedPartIds.Contains(part.Id))
                                {
                                    continue;
                                }

                                // Reuses the main branch's existing part that matches this
                                // template part, or creates a new one that is added to the branch
                                // after it has been processed.
                                var (isNewPart, newPart) = modMainBranch.CustomParts.Where(p => p.IsVmPart(part)).Select(p => (false, p)).DefaultIfEmpty((true, new CustomPart(part))).FirstOrDefault();

                                Utils.WriteDebugMessage("Processing custom part: " + part.Name);
                                newPart.TryCreateOrUpdatePart(Id, lateralNetwork, poly, modMainBranch, tempCustom.StructureIntermediateSelect, serviceConn.SurfaceObjId.ToObjectId(), ref conflictCustomPartIds, tempCustom, processedPartIds, vmServConnCustom.ConflictParams, MainPipeObjId, modVisitedConflictObjIds, vmServConnCustom);
                                // Conflicts found in the part's own pipe graph are added to the
                                // main branch, and a part without a pipe graph contributes none.
                                var newBranchConflicts = newPart.PipeGraph?.Branches.SelectMany(b => b.Conflicts).ToList() ?? new List<Conflict>();
                                modMainBranch.Conflicts.AddRange(newBranchConflicts);

                                if (isNewPart)
                                {
                                    modMainBranch.CustomParts.Add(newPart);
                                }
                            }
                        }
                        modMainBranch.SetProfileViewObjIds();
                        UpdateVmServiceConnectionBase(serviceConn);
                        var eServiceConn = new MServiceConnectionCustom(vmServConnCustom);
                        CommandDefault.WriteDrawingLongString($"ServiceConnElevKey{Id}", eServiceConn.ToXML());
                        break;
                    }
            }
        }
        /// <summary>
        /// Compares every link with the current shape of its curve. All moved flags are cleared,
        /// the links are collected once each and grouped by curve. Pipe links re-check both end
        /// nodes. Polyline links compare their highest parameter with the polyline's end parameter
        /// to tell an unchanged vertex count, removed vertices and added vertices apart. The
        /// branches are reassigned only if some node ends up flagged as moved.
        /// </summary>
        public void CheckBranchLinksForMovedNodes()
        {
            foreach (var node in Graph)
            {
                node.HasMoved = false;
            }
            // Get every curve to check
            var visitedLinks = new HashSet<BranchLink>();
            foreach (var node in Graph)
            {
                foreach (var link in node.Links)
                {
                    if (visitedLinks.Contains(link))
                    {
                        continue;
                    }
                    visitedLinks.Add(link);
                }
            }

            // Group by curve
            foreach (var group in visitedLinks.GroupBy(b=>b.CurveObjId))
            {
                // Curves that no longer open, for example erased ones, are skipped and their links
                // stay as they are.
                if (!(group.Key.GetObject(OpenMode.ForRead) is Curve curve))
                {
                    continue;
                }
                if (curve is Pipe pipe)
                {
                    foreach (var link in group)
                    {
                        link.CheckNodeA(pipe);
                        link.CheckNodeB(pipe);
                        link.WriteDebugString("CheckBranchLinksForMovedNodes_Pipe");
                    }
                }
                else if (curve is Polyline poly)
                {
                    // On an open polyline the parameter at vertex i equals i, so EndParam is the
                    // vertex count minus one. For example, 4 vertices give 3, and a highest link
                    // parameter of 3 means no vertices were added or removed at the end.
                    var minMaxParams = group.SelectMany(l => new[] { l.ParamA, l.ParamB }).Distinct().ToList();
                    var minMaxParam = minMaxParams.Max();
                    if (minMaxParam.IsClose(poly.EndParam))
                    {
                        foreach (var link in group)
                        {
                            link.CheckNodeA(poly);
                            link.CheckNodeB(poly);
                            link.WriteDebugString("CheckBranchLinksForMovedNodes_Polyline");
                        }
                    }
                    else if (minMaxParam > poly.EndParam)
                    {
                        var removeLinks = group.OrderBy(x => x.ParamA).ToList();
                        foreach (var link in removeLinks)
                        {
                            if (link.ParamA > poly.EndParam)
                            {
                                link.NodeA.Links.Remove(link);
                                link.DeletePipe();
                                link.NodeA.DeleteStructure();
                                Graph.Remove(link.NodeA);
                            }
                            if (link.ParamB > poly.EndParam)
                            {
                                link.NodeB.Links.Remove(link);
                                link.DeletePipe();
                                link.NodeB.DeleteStructure();
                                link.NodeA.Links.Remove(link);
                                Graph.Remove(link.NodeB);

                            }
                            else
                            {
                                link.CheckNodeA(poly);
                                link.CheckNodeB(poly);
                                link.WriteDebugString("CheckBranchLinksForMovedNodes_Polyline_Remove");
                            }
                        }
                    }
                    else
                    {
                        foreach (var link in group)
                        {
                            link.CheckNodeA(poly);
                            link.CheckNodeB(poly);
                            link.WriteDebugString("CheckBranchLinksForMovedNodes_Polyline_Add");
                        }
                        var maxLink = group.OrderBy(x => x.ParamB).Last();
                        for (int startSegment = maxLink.ParamB.ToClosestInt(); startSegment < poly.NumberOfVertices - 1; startSegment++)
                        {
                            // The graph Id is passed as the branch id of the appended links.
                            ProcessPolylineSegment(poly, startSegment, null, null, Id);
                        }
                    }
                }
            }
            // If nothing moved, the existing branch assignment is kept.
            if (!Graph.Where(x => x.HasMoved).Any())
            {
                return;
            }
            WriteLinksToCommandLine("Before Assign Branch");
            UpdatePathsFromMainBranch();
            WriteLinksToCommandLine("After Assign Branch");
        }
        /// <summary>
        /// Debug only: writes each link once with the given prefix when link output is switched on.
        /// </summary>
        private void WriteLinksToCommandLine(string prefix)
        {
            if (!Utils.DebugWriteLinksToCommandLine)
            {
                return;
            }
            var visitedLinks = new HashSet<BranchLink>();
            foreach (var node in Graph)
            {
                foreach (var link in node.Links)
                {
                    if (visitedLinks.Contains(link))
                    {
                        continue;
                    }
                    link.WriteDebugString(prefix);
                    visitedLinks.Add(link);

                }
            }
        }
        /// <summary>
        /// Plan-view bounding box of the links' end nodes, padded by 0.1, used to query the
        /// conflict tree.
        /// </summary>
        public Envelope GetEnvelope()
        {
            var visitedLinks = new HashSet<BranchLink>();
            var extents = new Extents3d();
            foreach (var node in Graph)
            {
                foreach (var link in node.Links)
                {
                    if (visitedLinks.Contains(link))
                    {
                        continue;
                    }
                    extents.AddPoint(link.NodeA.Location);
                    extents.AddPoint(link.NodeB.Location);
                }
            }
            return ElementBase.GetEnvelope2D(extents, 0.1);
        }
        /// <summary>
        /// Pipes are tried in list order, and for each pipe the dead-end nodes are tried in order.
        /// The first node within TestDistanceMains becomes the main node, the main pipe ids and
        /// data are set from that pipe, and the method returns true. Returns false when no dead end
        /// is close enough to any pipe.
        /// </summary>
        public bool ProcessMains(List<Pipe> mainPipes)
        {
            foreach (var mainPipe in mainPipes)
            {
                Debug.WriteLine("Processing main pipe: " + mainPipe.Name);
                var mainCandidates = GetAllConnectionNodeCandidates();
                foreach (var node in mainCandidates)
                {
                    var dist = mainPipe.GetClosestDistanceHorizontalTo(node.Location);
                    if (dist.IsGreaterThan(TestDistanceMains))
                    {
                        Debug.WriteLine("Node " + node.Id + " is too far from main pipe: " + dist);
                        Debug.WriteLine($"Node location: {node.Location}, " + "\n\tMain pipe location: " + mainPipe.StartPoint + " to " + mainPipe.EndPoint);
                        continue;
                    }

                    node.CheckMainForCrossing(mainPipe);
                    MainNodeId = node.Id;
                    MainPipeObjId = mainPipe.ObjectId;
                    MainNetworkObjId = mainPipe.NetworkId;
                    UpdateMainPipe(node);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Tries every pipe of the given network as a main pipe.
        /// </summary>
        public bool ProcessMains(ObjectId networkId)
        {
            var network = networkId.GetObject(OpenMode.ForRead) as Network;
            var mainPipes = network.GetPipes();
            return ProcessMains(mainPipes);
        }
        /// <summary>
        /// Rebuilds the view model's main node id, branches, graph and conflicts from the current
        /// graph, then notifies listeners about the conflicts. The main pipe view model is
        /// refreshed last and is skipped with an error when the main node or the pipe view model is
        /// missing.
        /// </summary>
        private void UpdateVmServiceConnectionBase(VmServiceConnectionBase vmServConn)
        {
            var nodes = new List<VmBranchNode>();
            var linksDict = new Dictionary<Guid, VmBranchLink>();
            var vmNodes = Graph.Select(n => n.ToVmBranchNode(nodes, linksDict)).ToList();

            vmServConn.MainNodeId = MainNodeId;
            vmServConn.Branches.Clear();
            vmServConn.Branches.AddRange(Branches.Select(x => x.ToVmBranch(vmNodes, linksDict, vmServConn)));
            
            vmServConn.Graph.Clear();
            vmServConn.Graph.AddRange(vmNodes);

            vmServConn.Conflicts.Clear();
            vmServConn.Conflicts.AddRange(vmServConn.Branches.SelectMany(x => x.Conflicts));
            vmServConn.NotifyPropertyChangedConflicts();
            
            var mainNode = Graph.Where(x => x.Id == vmServConn.MainNodeId).FirstOrDefault();
            if (mainNode == null || vmServConn.PipeMain == null)
            {
                Utils.WriteErrorMessage(UIStringsAlias.WriteMessageMainPipeNodeNotFound);
                Debug.WriteLine("Unable to find main node.");
                return;
            }
            UpdateVmPipeMain(vmServConn.PipeMain, mainNode);
        }
        private void UpdateVmPipeMain(VmPipeMain vmPipeMain, BranchNode mainNode)
        {
            // The centerline elevation comes from the main node's pipe centerline elevation, not
            // from MainPipeCenterElevation.
            vmPipeMain.ElevationCenterline = mainNode.PipeCenterlineElevation;
            vmPipeMain.PipeObjectId = MainPipeObjId.ToAcadObjectId();
            vmPipeMain.NetworkObjectId = MainNetworkObjId.ToAcadObjectId();
            vmPipeMain.DiameterOrHeight = MainPipeDiameterOrHeight;
            vmPipeMain.Width = MainPipeWidth;
            vmPipeMain.WallThickness = MainPipeWallThickness;
            vmPipeMain.Name = MainPipeName;
        }
        /// <summary>
        /// Deletes the drawing objects of the whole graph, handling each node once. A node whose id
        /// is passed in is treated as already visited, so its structure is not deleted and
        /// DeleteLinks also sees it as visited.
        /// </summary>
        public void DeleteStructuresAndPipes(Guid? idToSkip = null)
        {
            var visitedNodes = new HashSet<Guid>();
            if (idToSkip != null)
            {
                visitedNodes.Add(idToSkip.Value);
            }
            foreach (var node in Graph)
            {
                if (visitedNodes.Contains(node.Id))
                {
                    continue;
                }
                visitedNodes.Add(node.Id);
                node.DeleteStructure();
                // The shared visited set is passed on so that links are not processed again from
                // their other end.
                node.DeleteLinks(visitedNodes);
            }
        }
        /// <summary>
        /// Makes this graph's branches follow compareGraph's by index. Branches at the same index
        /// are updated in place, extra branches here are deleted together with the nodes they mark,
        /// and extra branches in compareGraph are added as new branches.
        /// </summary>
        internal void UpdateGraph(ServiceConnectionGraph compareGraph)
        {
            int i = 0;
            while (i < Branches.Count)
            {
                var branch = Branches[i];
                if (i > compareGraph.Branches.Count - 1)
                {
                    var nodesToCheck = new Dictionary<Guid, bool>();
                    // DeleteBranch fills the dictionary, and entries with the value true name the
                    // nodes to remove from Graph.
                    branch.StartNode.DeleteBranch(branch.Id, nodesToCheck);
                    var nodeIdsToDelete = nodesToCheck.Where(n => n.Value).Select(n => n.Key).ToList();
                    var nodesToDelete = Graph.Where(n => nodeIdsToDelete.Contains(n.Id)).ToList();
                    foreach (var node in nodesToDelete)
                    {
                        Graph.Remove(node);
                    }
                    Branches.RemoveAt(i);
                    // i is not advanced because RemoveAt shifts the list and the same index stays
                    // out of compareGraph's range. For example, with 3 branches here and 1 there,
                    // Branches[1] is removed twice.
                    continue;
                }
                else
                {
                    var compareBranch = compareGraph.Branches[i];
                    branch.UpdateBranch(Id, compareBranch, out var newNodes, out var removeNodeIds);
                    Graph.RemoveAll(x => removeNodeIds.Contains(x.Id));
                    Graph.AddRange(newNodes);
                }
                i++;
            }
            while (i < compareGraph.Branches.Count)
            {
                var compareBranch = compareGraph.Branches[i];
                var compareNode = compareBranch.StartNode;
                // The new branch starts at the nearest existing node, however far away it is. NaN
                // marks the empty-graph case, in which a new node copied from compareGraph's start
                // node is added.
                var (newNode, dist) = Graph
                    .Select(x => (x, distance: x.Location.DistanceToHorizontal(compareNode.Location)))
                    .OrderBy(x => x.Item2)
                    .DefaultIfEmpty((new BranchNode(compareNode.Location, compareNode.IsVertex), double.NaN))
                    .FirstOrDefault();
                
                if (double.IsNaN(dist))
                {
                    Graph.Add(newNode);
                }

                var newBranch = new Branch(newNode);
                newBranch.UpdateBranch(Id, compareBranch, out var newNodes, out var removeNodeIds);
                Graph.RemoveAll(x => removeNodeIds.Contains(x.Id));
                Graph.AddRange(newNodes);
                Branches.Add(newBranch);
                i++;
            }
        }
        /// <summary>
        /// Attaches each free graph to the first main graph that accepts it and records that
        /// graph's id, so an id can appear more than once. Branches are then assigned for every
        /// main graph, or only for those that received a merge. AssignPathsFromMainBranch appends
        /// to any branches a graph already has.
        /// </summary>
        public static void MergeGraphs(List<ServiceConnectionGraph> mainGraphs, List<ServiceConnectionGraph> freeGraphs, bool assignBranchesToAllGraphs, out List<Guid> graphIdsWithMerges)
        {
            graphIdsWithMerges = new List<Guid>();
            foreach (var freeGraph in freeGraphs)
            {
                foreach (var mainGraph in mainGraphs)
                {
                    if (!mainGraph.CheckForAttachment(freeGraph))
                    {
                        continue;
                    }
                    graphIdsWithMerges.Add(mainGraph.Id);
                    break;
                }
            }
            foreach (var graph in mainGraphs)
            {
                if (!assignBranchesToAllGraphs && !graphIdsWithMerges.Contains(graph.Id))
                {
                    continue;
                }
                graph.AssignPathsFromMainBranch();
            }
        }
        /// <summary>
        /// Re-runs conflict detection for every branch, with one list of modified polyline ids
        /// shared across them, and then rebuilds the view model's branches, graph and conflicts in
        /// the same way UpdateVmServiceConnectionBase does, leaving the main pipe view model
        /// unchanged.
        /// </summary>
        internal void UpdateConflicts(VmServiceConnectionBase vmServConn)
        {
            var modPolyObjectIds = new List<ObjectId>();
            foreach (var branch in Branches)
            {
                branch.CheckBranchForConflicts(vmServConn.ConflictParams, MainPipeObjId, modPolyObjectIds);
            }

            var nodes = new List<VmBranchNode>();
            var linksDict = new Dictionary<Guid, VmBranchLink>();
            var vmNodes = Graph.Select(n => n.ToVmBranchNode(nodes, linksDict)).ToList();
            vmServConn.Branches.Clear();
            vmServConn.Branches.AddRange(Branches.Select(x => x.ToVmBranch(vmNodes, linksDict, vmServConn)));

            vmServConn.Graph.Clear();
            vmServConn.Graph.AddRange(vmNodes);

            vmServConn.Conflicts.Clear();
            vmServConn.Conflicts.AddRange(vmServConn.Branches.SelectMany(x => x.Conflicts));
            vmServConn.NotifyPropertyChangedConflicts();

        }
    }
}
