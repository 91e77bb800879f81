/*
 * Models one edge of a service-connection branch graph: two BranchNode ends, a plan-view segment
 * or arc between them, and the parameters where that segment sits on a source curve. A link is
 * built from a Civil 3D pipe, one polyline segment, raw values, a persisted MBranchLink, or
 * another link. Graph-walking code then uses it to create or update the network pipe for the edge
 * and attach it to structures. It also samples a TIN surface along a temporary polyline to compute
 * cover and gathers pipe conflicts. Its endpoints can be refreshed from the source curve, and it
 * can be converted to a VmBranchLink.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts;
using RenvaLia.ServiceConnections.Models;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using ZalteVia.Preview;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using RenvaLia.Extensions;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.Civil3D;
using RenvaLia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.ServiceConnections.Linking
{
    public class BranchLink
    {
        #region Constructors
        /// <summary>
        /// Builds a link from an existing pipe. PipeObjId is set only here and in the model
        /// constructors. The other constructors leave it null until CheckPipe creates a pipe.
        /// </summary>
        public BranchLink(Guid graphId, Pipe pipe, BranchNode nodeA, BranchNode nodeB)
        {
            HasSurfacePointsBeenProcessed = false;

            Id = Guid.NewGuid();
            GraphId = graphId;

            BranchId = Guid.NewGuid();

            // Length is the pipe's 2D length, and the bulge, midpoint and ends come from the pipe,
            // so a link made this way already matches an existing pipe.
            Length = pipe.Length2D;
            CurveObjId = pipe.ObjectId;
            PipeObjId = pipe.ObjectId;

            Bulge = pipe.GetBulge();

            // The midpoint is read half a parameter unit past StartParam, not at half the stored
            // Length.
            MidPoint = pipe.GetPointAtParameter(pipe.StartParam + 0.5).ToPoint2d();

            LocationA = pipe.StartPoint.ToPoint2d();
            LocationB = pipe.EndPoint.ToPoint2d();

            SurfacePoints = new List<(Point3d SurfacePoint, double Station)>();

            NodeA = nodeA;
            NodeB = nodeB;

            ParamA = pipe.StartParam;
            ParamB = pipe.EndParam;
        }

        /// <summary>
        /// Describes segment vertexNum of the polyline. For vertexNum 2, ParamA is 2 and ParamB is
        /// 3, Length is the distance at parameter 3 minus the distance at 2, and MidPoint lies at
        /// parameter 2.5.
        /// </summary>
        public BranchLink(Guid graphId, Point2d startLocation, Point2d endLocation, Polyline polyline, int vertexNum, BranchNode nodeA, BranchNode nodeB)
        {
            HasSurfacePointsBeenProcessed = false;

            Id = Guid.NewGuid();
            GraphId = graphId;

            BranchId = Guid.NewGuid();

            Length = polyline.GetDistanceAtParameter(vertexNum + 1) - polyline.GetDistanceAtParameter(vertexNum);
            CurveObjId = polyline.ObjectId;

            Bulge = polyline.GetBulgeAt(vertexNum);

            MidPoint = polyline.GetPointAtParameter(vertexNum + 0.5).ToPoint2d();

            LocationA = startLocation;
            LocationB = endLocation;

            SurfacePoints = new List<(Point3d SurfacePoint, double Station)>();
            
            NodeA = nodeA;
            NodeB = nodeB;

            ParamA = vertexNum;
            ParamB = vertexNum + 1;
        }

        public BranchLink(Guid graphId, Point2d startLocation, Point2d endLocation, ObjectId objId, double length, double bulge, Point2d midPoint, BranchNode nodeA, BranchNode nodeB, double paramA, double paramB)
        {
            HasSurfacePointsBeenProcessed = false;

            Id = Guid.NewGuid();
            GraphId = graphId;

            BranchId = Guid.NewGuid();

            Length = length;
            CurveObjId = objId;

            Bulge = bulge;

            MidPoint = midPoint;

            LocationA = startLocation;
            LocationB = endLocation;

            SurfacePoints = new List<(Point3d SurfacePoint, double Station)>();

            NodeA = nodeA;
            NodeB = nodeB;

            ParamA = paramA;
            ParamB = paramB;
        }

        /// <summary>
        /// Rebuilds a link from its persisted model, reusing nodes already rebuilt in
        /// branchNodesProcessed and building any missing node from the model's node list.
        /// </summary>
        public BranchLink(MBranchLink mBranchLink, MServiceConnectionBase mServConnBase, Dictionary<Guid, BranchNode> branchNodesProcessed, Dictionary<Guid, BranchLink> branchLinksProcessed)
        {
            HasSurfacePointsBeenProcessed = false;

            Id = mBranchLink.Id;
            
            // The link is registered before its nodes are resolved, so node construction that
            // receives the same dictionary can find it there. Dictionary.Add throws if this Id was
            // already added.
            branchLinksProcessed.Add(Id, this);

            GraphId = mBranchLink.GraphId;
            
            BranchId = mBranchLink.BranchId;

            Length = mBranchLink.Length;

            CurveObjId = mBranchLink.CurveHandle.ToObjectId();
            PipeObjId = mBranchLink.PipeHandle.ToObjectId();

            Bulge = mBranchLink.Bulge;
            
            MidPoint = new Point2d(mBranchLink.MidPoint.X, mBranchLink.MidPoint.Y);

            LocationA = new Point2d(mBranchLink.LocationA.X, mBranchLink.LocationA.Y);
            LocationB = new Point2d(mBranchLink.LocationB.X, mBranchLink.LocationB.Y);

            ParamA = mBranchLink.ParamA;
            ParamB = mBranchLink.ParamB;

            SurfacePoints = new List<(Point3d SurfacePoint, double Station)>();

            BranchNode curNodeA, curNodeB;
            
            if (!branchNodesProcessed.TryGetValue(mBranchLink.NodeAId, out curNodeA) && curNodeA == null)
            {
                var mNodeA = mServConnBase.BranchNodes.FirstOrDefault(n => n.Id == mBranchLink.NodeAId);
                if (mNodeA != null)
                {
                    curNodeA = new BranchNode(mNodeA, mServConnBase, branchNodesProcessed, branchLinksProcessed);
                }
            }

            if (!branchNodesProcessed.TryGetValue(mBranchLink.NodeBId, out curNodeB) || curNodeB == null)
            {
                var mNodeB = mServConnBase.BranchNodes.FirstOrDefault(n => n.Id == mBranchLink.NodeBId);
                if (mNodeB != null)
                {
                    curNodeB = new BranchNode(mNodeB, mServConnBase, branchNodesProcessed, branchLinksProcessed);
                }
            }

            // If neither the dictionary nor the model's node list gave a node, construction fails
            // with the UI message instead of leaving a null end.
            NodeA = curNodeA ?? throw new Exception(UIStringsAlias.BranchLinkNodANotCreated);
            NodeB = curNodeB ?? throw new Exception(UIStringsAlias.BranchLinkNodBNotCreated);
        }

        /// <summary>
        /// Same rebuild as the service-connection constructor, but node models are looked up in a
        /// custom part graph.
        /// </summary>
        public BranchLink(MBranchLink mBranchLink, MCustomPartGraph mCustomPartGraph, Dictionary<Guid, BranchNode> branchNodesProcessed, Dictionary<Guid, BranchLink> branchLinksProcessed)
        {
            HasSurfacePointsBeenProcessed = false;
            
            Id = mBranchLink.Id;
            
            branchLinksProcessed.Add(Id, this);

            GraphId = mBranchLink.GraphId;
            
            BranchId = mBranchLink.BranchId;

            Length = mBranchLink.Length;

            CurveObjId = mBranchLink.CurveHandle.ToObjectId();
            PipeObjId = mBranchLink.PipeHandle.ToObjectId();

            Bulge = mBranchLink.Bulge;
            
            MidPoint = new Point2d(mBranchLink.MidPoint.X, mBranchLink.MidPoint.Y);

            LocationA = new Point2d(mBranchLink.LocationA.X, mBranchLink.LocationA.Y);
            LocationB = new Point2d(mBranchLink.LocationB.X, mBranchLink.LocationB.Y);

            ParamA = mBranchLink.ParamA;
            ParamB = mBranchLink.ParamB;

            SurfacePoints = new List<(Point3d SurfacePoint, double Station)>();

            BranchNode curNodeA, curNodeB;

            // Here a node is built only when its Id is missing from the dictionary.
            if (!branchNodesProcessed.TryGetValue(mBranchLink.NodeAId, out curNodeA))
            {
                var mNodeA = mCustomPartGraph.BranchNodes.FirstOrDefault(n => n.Id == mBranchLink.NodeAId);
                if (mNodeA != null)
                {
                    curNodeA = new BranchNode(mNodeA, mCustomPartGraph, branchNodesProcessed, branchLinksProcessed);
                }
            }

            if (!branchNodesProcessed.TryGetValue(mBranchLink.NodeBId, out curNodeB))
            {
                var mNodeB = mCustomPartGraph.BranchNodes.FirstOrDefault(n => n.Id == mBranchLink.NodeBId);
                if (mNodeB != null)
                {
                    curNodeB = new BranchNode(mNodeB, mCustomPartGraph, branchNodesProcessed, branchLinksProcessed);
                }
            }

            NodeA = curNodeA ?? throw new Exception(UIStringsAlias.BranchLinkNodANotCreated);
            NodeB = curNodeB ?? throw new Exception(UIStringsAlias.BranchLinkNodBNotCreated);
        }

        /// <summary>
        /// Copies the geometry and source-curve parameters of another link under a new Id and the
        /// given graph and branch ids. PipeObjId is not copied, and SurfacePoints starts empty.
        /// </summary>
        public BranchLink(Guid graphId, Guid branchId, BranchLink branchLink, BranchNode nodeA, BranchNode nodeB)
        {
            HasSurfacePointsBeenProcessed = false;

            Id = Guid.NewGuid();
            GraphId = graphId;

            BranchId = branchId;

            Length = branchLink.Length;
            CurveObjId = branchLink.CurveObjId;

            Bulge = branchLink.Bulge;

            MidPoint = branchLink.MidPoint;

            LocationA = branchLink.LocationA;
            LocationB = branchLink.LocationB;

            SurfacePoints = new List<(Point3d SurfacePoint, double Station)>();

            NodeA = nodeA;
            NodeB = nodeB;

            ParamA = branchLink.ParamA;
            ParamB = branchLink.ParamB;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Tests whether a free node lies within ServiceConnectionGraph.TestDistanceNodes of this
        /// link in plan. If it does, the link is split by distance. For example, with Length 10 and
        /// the closest point 3.5 along the polyline, startLength is 3.5 and endLength is 6.5.
        /// Otherwise both outputs are NaN and the result is false.
        /// </summary>
        public bool IsBranchClose(BranchNode freeBranchNode, out double startLength, out double endLength)
        {
            using (var link = GetPolyline(Utils.DebugDrawPolyline))
            {
                var closePoint = link.GetClosestPointTo(freeBranchNode.Location, false);
                var closeDistance = closePoint.ToPoint2d().GetDistanceTo(freeBranchNode.Location.ToPoint2d());

                if (closeDistance > ServiceConnectionGraph.TestDistanceNodes)
                {
                    startLength = double.NaN;
                    endLength = double.NaN;
                    return false;
                }

                // startLength is measured on the rebuilt two-vertex polyline, while endLength
                // subtracts it from the stored Length, so the two only add up correctly when
                // Length matches that geometry.
                startLength = link.GetDistanceAtParameter(link.GetParameterAtPoint(closePoint));
                endLength = Length - startLength;
                return true;
            }
        }

        /// <summary>
        /// Draws the link into model space as a wide polyline on the named layer, with i passed
        /// along as the layer colour.
        /// </summary>
        public void DrawDebug(int i, double width, string layerName = "0")
        {
            using (var debugPoly = GetPolyline(true))
            {
                // assume two vertices
                if (Bulge != 0)
                {
                    debugPoly.SetBulgeAt(0, Bulge);
                }

                if (layerName != "0")
                {
                    debugPoly.ColorIndex = i + 1;
                }

                debugPoly.ConstantWidth = width;

                debugPoly.LayerId = HostApplicationServices.WorkingDatabase.GetLayerId(layerName, (short)i);
            }
        }

        /// <summary>
        /// Builds a two-vertex polyline from LocationA to LocationB, with Bulge on segment 0 so
        /// arcs are kept. The caller owns and disposes the result. It enters the database only when
        /// addToModelSpace is true, and it is then coloured 5 with width 0.25.
        /// </summary>
        public Polyline GetPolyline(bool addToModelSpace = false)
        {
            var polyline = new Polyline();
            polyline.SetDatabaseDefaults();

            WriteDebugString("GetPolyline");

            polyline.AddVertexAt(polyline.NumberOfVertices, LocationA, 0, 0, 0);
            polyline.AddVertexAt(polyline.NumberOfVertices, LocationB, 0, 0, 0);

            if (Bulge != 0)
            {
                polyline.SetBulgeAt(0, Bulge);
            }

            if (addToModelSpace)
            {
                polyline.ColorIndex = 5;
                polyline.ConstantWidth = 0.25;

                polyline.AddToModelSpace();
            }

            return polyline;
        }

        /// <summary>
        /// Samples the surface along the link and appends the points to SurfacePoints. The flag is
        /// set first, so a null surface also counts as processed and later calls to GetMinMaxCover
        /// will not try again.
        /// </summary>
        public void GetSurfaceElevations(TinSurface surface)
        {
            HasSurfacePointsBeenProcessed = true;

            if (surface == null)
            {
                return;
            }

            // The polyline is added to model space because the surface call takes an ObjectId. It
            // is erased right after sampling, and UpgradeOpen is needed before Erase.
            using (var polyline = GetPolyline(true))
            {
                SurfacePoints.AddRange(surface.GetSurfaceDataAlongPolyline(polyline.ObjectId));

                polyline.UpgradeOpen();
                polyline.Erase();
            }
        }

        /// <summary>
        /// Finds the least and greatest cover over the sampled points for a pipe that starts at
        /// startElev and changes by slope per unit of station. For example, startElev 100, slope
        /// -0.02 and station 50 give a pipe elevation of 99, and a surface Z of 101.5 there gives a
        /// cover of 2.5.
        /// </summary>
        public void GetMinMaxCover(double startElev, double slope, TinSurface tinSurface, out double minCover, out double maxCover)
        {
            // default values
            minCover = double.MaxValue;
            maxCover = double.MinValue;

            // if link surface has not been set
            if (!HasSurfacePointsBeenProcessed)
            {
                GetSurfaceElevations(tinSurface);
            }

            // With no samples, for example when the surface is null, minCover stays
            // double.MaxValue and maxCover stays double.MinValue. Callers have to treat those
            // values as "no data".
            foreach ((Point3d surfacePoint, double station) in SurfacePoints)
            {
                var surfaceElev = surfacePoint.Z;
                var pipeElev = startElev + (station * slope);

                var cover = surfaceElev - pipeElev;

                if (cover < minCover)
                {
                    minCover = cover;
                }

                if (cover > maxCover)
                {
                    maxCover = cover;
                }
            }
        }

        /// <summary>
        /// Makes the network pipe match this link. An existing pipe only gets its part swapped when
        /// the selection differs, and is then reconnected. Otherwise a curve or line pipe is
        /// created between the node centerline elevations, then named, tagged with GraphId, given
        /// part info and a description, connected and labelled.
        /// </summary>
        public void CheckPipe(Network network, VmPartSelect pipeSelect, Guid beginLinkNodeId, ObjectId oppStructureObjId, string pipeDescription, VmServiceConnectionBase serviceConnectionBase)
        {
            if (pipeSelect.PartFamily == null || pipeSelect.PartSize == null)
            {
                Utils.WriteMessage(UIStringsAlias.TemplatePipeSelectNotSet);
                return;
            }

            // A null or stale PipeObjId gives null here and takes the creation path, which then
            // sets PipeObjId.
            var isLink = PipeObjId.TryGetForRead() as Pipe;

            if (isLink != null)
            {
                if (isLink.HasPartSizeChanged(pipeSelect))
                {
                    isLink.UpgradeOpen();
                    isLink.SwapPartFamilyAndSize(pipeSelect.PartSize.PartFamilyId.ToObjectId(), pipeSelect.PartSize.PartSizeId.ToObjectId());
                }

                // Existing pipes are reconnected too, because the structures at the nodes may have
                // changed since the pipe was made.
                ConnectPipeToStructures(beginLinkNodeId, oppStructureObjId, isLink);
            }

            else
            {
                Utils.WriteDebugMessage($"Length: {Length}");

                Pipe pipe;
                try
                {
                    // Curved links become curve pipes through the arc midpoint of the polyline.
                    // Each end uses its own node's centerline elevation, as straight pipes do.
                    if (Bulge != 0)
                    {
                        using (var polyline = GetPolyline(Utils.DebugDrawPolyline))
                        {
                            // The arc's middle point comes from parameter 0.5 of the temporary
                            // two-vertex polyline, so it lies on the bulged segment rather than on
                            // the chord.
                            var pipeCurveGeom = new PipeCurveGeometry(LocationA.ToPoint3d(NodeA.PipeCenterlineElevation), polyline.GetPointAtParameter(0.5).ToPoint2d(), LocationB.ToPoint3d(NodeB.PipeCenterlineElevation));
                            PipeObjId = network.AddCurvePipe(pipeSelect.PartFamily.PartFamilyId.ToObjectId(), pipeSelect.PartSize.PartSizeId.ToObjectId(), pipeCurveGeom, false);
                        }
                    }
                    else
                    {
                        var linePipeObjId = ObjectId.Null;
                        var lineSegment = new LineSegment3d(LocationA.ToPoint3d(NodeA.PipeCenterlineElevation), LocationB.ToPoint3d(NodeB.PipeCenterlineElevation));

                        network.AddLinePipe(pipeSelect.PartFamily.PartFamilyId.ToObjectId(), pipeSelect.PartSize.PartSizeId.ToObjectId(), lineSegment, ref linePipeObjId, false);
                        PipeObjId = linePipeObjId;
                    }
                }
                catch (Exception e)
                {
                    // On failure PipeObjId keeps whatever it held before, and no naming,
                    // connecting or labelling happens.
                    Utils.WriteMessage(UIStringsAlias.WriteMessagePipeNotCreated + e.Message);
                    return;
                }

                // The new pipe is reopened for write because the naming, tagging, description and
                // connection calls below modify it.
                pipe = PipeObjId.TryGetForWrite() as Pipe;
                if(pipe == null)
                {
                    Utils.WriteErrorMessage(UIStringsAlias.WriteMessagePipeNotCreated ?? "");
                    return;
                }
                
                pipe.ApplyNameFormat(serviceConnectionBase);
                pipe.SetServiceConnectionId(GraphId.ToString(), false, serviceConnectionBase.Template.TemplateType);
                pipe.WritePartInfo(pipeSelect.GetPartInfoString());
                
                pipe.Description = pipeDescription;

                ConnectPipeToStructures(beginLinkNodeId, oppStructureObjId, pipe);

                /// Add pipe labels
                if (PipeObjId.IsValid())
                {
#pragma warning disable CA1416 // Validate platform compatibility
                    PipeLabel.Create(PipeObjId, 0.5);
#pragma warning restore CA1416
                }
            }
        }

        /// <summary>
        /// beginLinkNodeId tells which end the walk entered from. If it is NodeA, the pipe start
        /// goes to NodeA's structure and the end goes to oppStructureObjId. Otherwise the start
        /// goes to oppStructureObjId and the end to NodeB's structure. Each connection is skipped
        /// when the id is invalid or the pipe is already attached to that structure.
        /// </summary>
        private void ConnectPipeToStructures(Guid beginLinkNodeId, ObjectId oppStructureObjId, Pipe pipe)
        {
            if (NodeA.Id == beginLinkNodeId)
            {
                if(NodeA.StructureObjId.IsValid() && pipe.StartStructureId != NodeA.StructureObjId)
                {
                    ProcessConnectPipeToStructure(pipe, ConnectorPositionType.Start, NodeA.StructureObjId);
                }

                if (oppStructureObjId.IsValid() && pipe.EndStructureId != oppStructureObjId)
                {
                    ProcessConnectPipeToStructure(pipe, ConnectorPositionType.End, oppStructureObjId);

                }
            }
            else
            {
                if (oppStructureObjId.IsValid() && pipe.StartStructureId != oppStructureObjId)
                {
                    ProcessConnectPipeToStructure(pipe, ConnectorPositionType.Start, oppStructureObjId);

                }

                if (NodeB.StructureObjId.IsValid() && pipe.EndStructureId != NodeB.StructureObjId)
                {
                    ProcessConnectPipeToStructure(pipe, ConnectorPositionType.End, NodeB.StructureObjId);
                }
            }
        }

        /// <summary>
        /// Upgrades the pipe to write only when needed, so pipes already opened for write by
        /// CheckPipe are used as they are. It then removes any structure that
        /// ShouldDeleteStructureAtEnd reports before connecting the new one at that end.
        /// </summary>
        private static void ProcessConnectPipeToStructure(Pipe pipe, ConnectorPositionType connectionType, ObjectId structureObjId)
        {
            if (!pipe.IsWriteEnabled)
            {
                pipe.UpgradeOpen();
            }

            if (pipe.ShouldDeleteStructureAtEnd(structureObjId, connectionType, out ObjectId structureToDelete))
            {
                structureToDelete.Delete();
            }

            pipe.ConnectToStructure(connectionType, structureObjId, true);
        }

        /// <summary>
        /// Rebuilds Conflicts from the link's pipe against the main pipe. The shared visited list
        /// stops a pipe from being checked twice during one pass.
        /// </summary>
        public void CheckConflicts(VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds)
        {
            if (visitedConflictObjIds.Contains(PipeObjId))
            {
                return;
            }

            // The id is recorded before it is validated, so a null PipeObjId is recorded as well.
            // Later links with no pipe return at the first check with their Conflicts left as they
            // were.
            visitedConflictObjIds.Add(PipeObjId);
            Conflicts.Clear();

            if (!PipeObjId.IsValid())
            {
                return;
            }

            if (!(PipeObjId.GetObject(OpenMode.ForRead) is Pipe pipe))
            {
                return;
            }

            Conflicts.AddRange(pipe.GetConflicts(conflictParams, Id, mainPipeObjId));
        }

        /// <summary>
        /// Reference comparison: any node other than NodeA, including one not on this link, returns
        /// NodeA.
        /// </summary>
        public BranchNode GetOppositeNode(BranchNode currentNode)
        {
            return currentNode == NodeA ? NodeB : NodeA;
        }

        public Point2d GetOppositeLocation(BranchNode currentNode)
        {
            return currentNode == NodeA ? LocationB : LocationA;
        }
        
        /// <summary>
        /// Returns false when the walk has already visited the far end. Otherwise it returns true
        /// only when the walk stands on NodeB, meaning it has reached the end of the link.
        /// </summary>
        public bool IsLastStructure(List<BranchNode> visitedNodes, BranchNode currentNode)
        {
            var oppositeNode = GetOppositeNode(currentNode);

            if (visitedNodes.Contains(oppositeNode))
            {
                return false;
            }

            return currentNode == NodeB;
        }

        public bool HasUnvisitedNodes(HashSet<Guid> visitedNodeIds)
        {
            return !visitedNodeIds.Contains(NodeA.Id) || !visitedNodeIds.Contains(NodeB.Id);
        }

        /// <summary>
        /// Appends the old NodeA's links to the replacement node without removing duplicates, then
        /// points this link at it. The old node is not changed.
        /// </summary>
        public void SwapNodeA(BranchNode nodeA)
        {
            nodeA.Links.AddRange(NodeA.Links);
            NodeA = nodeA;
        }

        public void SwapNodeB(BranchNode nodeB)
        {
            nodeB.Links.AddRange(NodeB.Links);
            NodeB = nodeB;
        }

        /// <summary>
        /// Converts to a view model and reuses view-model nodes from the shared list by Id. Nodes
        /// that are not in the list yet are converted and appended, so links that share a node also
        /// share one VmBranchNode.
        /// </summary>
        public VmBranchLink ToVmBranchLink(List<VmBranchNode> nodes, Dictionary<Guid, VmBranchLink> linksDict)
        {
            var vmNodeA = nodes.FirstOrDefault(n => n.Id == NodeA.Id);
            var vmNodeB = nodes.FirstOrDefault(n => n.Id == NodeB.Id);

            if(vmNodeA == null)
            {
                vmNodeA = NodeA.ToVmBranchNode(nodes, linksDict);
                nodes.Add(vmNodeA);
            }

            if (vmNodeB == null)
            {
                vmNodeB = NodeB.ToVmBranchNode(nodes, linksDict);
                nodes.Add(vmNodeB);
            }

            return new VmBranchLink
            {
                Id = Id,
                GraphId = GraphId,

                BranchId = BranchId,

                Length = Length,
                CurveObjId = new ObjectIdAdapter(CurveObjId),

                Bulge = Bulge,

                MidPoint = new VmPoint2d(MidPoint.X, MidPoint.Y),

                LocationA = new VmPoint2d(LocationA.X, LocationA.Y),
                LocationB = new VmPoint2d(LocationB.X, LocationB.Y),

                NodeA = vmNodeA,
                NodeB = vmNodeB,

                PipeObjId = new ObjectIdAdapter(PipeObjId),

                ParamA = ParamA,
                ParamB = ParamB
            };
        }

        // Checks to see if location has changed.
        public void CheckNodeA(Curve curve)
        {
            var newLoc = curve.GetPointAtParameter(ParamA).ToPoint2d();

            if (NodeA.HasBeenAdjustedForMainNode ? LocationA.IsEqualTo(NodeA.OriginalSourceLocation) : LocationA.IsEqualTo(newLoc))
            {
                return;
            }

            WriteDebugString("CheckNodeA_Previous");

            LocationA = newLoc;
            NodeA.Location = newLoc.ToPoint3d();
            NodeA.HasMoved = true;
            NodeA.CheckLinks();

            WriteDebugString("CheckNodeA_New");
        }

        /// <summary>
        /// Mirror of CheckNodeA for the B end at ParamB.
        /// </summary>
        public void CheckNodeB(Curve curve)
        {
            var newLoc = curve.GetPointAtParameter(ParamB).ToPoint2d();

            if (NodeB.HasBeenAdjustedForMainNode ? LocationB.IsEqualTo(NodeB.OriginalSourceLocation) : LocationB.IsEqualTo(newLoc))
            {
                return;
            }

            WriteDebugString("CheckNodeB_Previous");

            LocationB = newLoc;
            NodeB.Location = newLoc.ToPoint3d();
            NodeB.HasMoved = true;
            NodeB.CheckLinks();

            WriteDebugString("CheckNodeB_New");
        }

        /// <summary>
        /// Takes another link's geometry and source-curve parameters but keeps this link's ids,
        /// nodes, CurveObjId, PipeObjId and samples. Length and Bulge feed GetHashCode, so a merged
        /// link can hash differently from before.
        /// </summary>
        public void MergeLink(BranchLink mergeLink)
        {
            Length = mergeLink.Length;

            Bulge = mergeLink.Bulge;

            MidPoint = new Point2d(mergeLink.MidPoint.X, mergeLink.MidPoint.Y);

            LocationA = new Point2d(mergeLink.LocationA.X, mergeLink.LocationA.Y);
            LocationB = new Point2d(mergeLink.LocationB.X, mergeLink.LocationB.Y);

            ParamA = mergeLink.ParamA;
            ParamB = mergeLink.ParamB;
        }

        /// <summary>
        /// Erases the pipe only when the id is valid and opens as a Pipe. PipeObjId keeps pointing
        /// at the erased object.
        /// </summary>
        public void DeletePipe()
        {
            if (!PipeObjId.IsValid())
            {
                return;
            }

            if (!(PipeObjId.GetObject(OpenMode.ForWrite) is Pipe pipe))
            {
                return;
            }

            pipe.Erase();
        }

        /// <summary>
        /// Equality and hashing use only Length, CurveObjId and Bulge, so two links with different
        /// Ids or nodes over the same segment compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 17;
            hashCode = hashCode * 23 + Length.GetHashCode();
            hashCode = hashCode * 23 + CurveObjId.GetHashCode();
            hashCode = hashCode * 23 + Bulge.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var other = (BranchLink)obj;
            return Length.Equals(other.Length) && CurveObjId.Equals(other.CurveObjId) && Bulge.Equals(other.Bulge);
        }

        public override string ToString()
        {
            return $"BranchLink: {Id}";
        }

        /// <summary>
        /// Writes only when the command-line debug flag is on. When a processed-node list is given,
        /// it also asks each end node not yet in that list to write itself, passing the list along.
        /// </summary>
        public void WriteDebugString(string prefix, List<Guid> processedNodeIds = null)
        {
            if(!Utils.DebugWriteBranchLinkToCommandLine)
            {
                return;
            }

            Utils.WriteDebugMessage(string.Join("\t", prefix, "\n\t\tLink ID: ", Id, 
                                                "\n\t\tLocation A: ", LocationA.ToString(), "Node A", NodeA.Id,
                                                "\n\t\tLocation B: ", LocationB.ToString(), "Node B", NodeB.Id));

            if(processedNodeIds == null)
            {
                return;
            }

            if (!processedNodeIds.Contains(NodeA.Id))
            {
                NodeA.WriteDebugString(processedNodeIds);
            }

            if (!processedNodeIds.Contains(NodeB.Id))
            {
                NodeB.WriteDebugString(processedNodeIds);
            }
        }
        #endregion

        #region Properties
        public Guid Id { get; set; }
        public Guid BranchId { get; set; }
        public Guid GraphId { get; set; }

        public double Length { get; set; }

        /// <summary>
        /// Id of the source curve the link was taken from. ParamA and ParamB are parameters on it.
        /// </summary>
        public ObjectId CurveObjId { get; set; }

        /// <summary>
        /// Polyline bulge of the single segment from LocationA to LocationB. Zero means straight,
        /// and any other value makes GetPolyline and CheckPipe produce an arc.
        /// </summary>
        public double Bulge { get; set; }

        public Point2d MidPoint { get; set; }

        public Point2d LocationA { get; set; }
        public Point2d LocationB { get; set; }
        public List<Conflict> Conflicts { get; set; } = new List<Conflict>();

        /// <summary>
        /// Id of the network pipe built for this link. It is null until CheckPipe creates a pipe,
        /// unless the link was built from a pipe or a model.
        /// </summary>
        public ObjectId PipeObjId { get; set; }

        /// <summary>
        /// Points returned by sampling the surface along the link's polyline, each with its
        /// station. GetMinMaxCover multiplies the station by the slope.
        /// </summary>
        public List<(Point3d SurfacePoint, double Station)> SurfacePoints { get; set; }

        // Prevent infinite loops / recursing
        public bool HasSurfacePointsBeenProcessed { get; set; }

        public BranchNode NodeA { get; set; }
        public BranchNode NodeB { get; set; }

        public double ParamA { get; set; }
        public double ParamB { get; set; }
        #endregion
    }
}
