/*
 * Places one part of a custom service-connection template (a start, intermediate or end structure,
 * or a pipe) along a main branch polyline, and in a separate pass only measures pipe cover without
 * building anything. TryCreateOrUpdatePart and TryGetMinMaxCoverPart dispatch on the part type.
 * Each structure places its BranchNode through CheckNode and, on success, adds itself to the
 * shared structureCustomData dictionary under its template part id, where later parts look up
 * their connection structure. When a needed structure is not yet in that dictionary, a new
 * CustomPart for it is processed recursively first, and visitedPartIds records every part already
 * entered. Pipes between two placed nodes are kept in PipeGraph, built or refreshed from the
 * branch polyline and then sloped from the two centerline elevations.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using RenvaLia.Alias;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.Civil3D;
using RenvaLia.Extensions.VmServiceConnections;
using RenvaLia.ServiceConnections.Models;
using RenvaLia.Services;
using RenvaLia.Utilities;
using ObroTia.Alias;
using ZalteVia;
using ZalteVia.Preview;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.Templates;
using TorraTra;
using SCSettings.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.ServiceConnections.Linking
{

    /// <summary>
    /// Represents custom part 
    /// </summary>
    public class CustomPart
    {
        /// <summary>
        /// Largest horizontal distance, in drawing units, at which an ADSK_CONNECTION_POINT block
        /// or an existing structure can be matched to the end node. It is also printed, with format
        /// "0", in the not-found messages.
        /// </summary>
        public const double TestDistanceForAutodeskConnectionPointAndStructures = 20;
        /// <summary>
        /// The guid of object
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Id of the template part this instance stands for. IsVmPart matches on it, and
        /// structureCustomData entries are keyed by the same template part id.
        /// </summary>
        public Guid PartId { get; set; }
        /// <summary>
        /// Location and pipe centerline elevation of this part. It starts null and is created by
        /// the first CheckNode call, then moved in place on later passes.
        /// </summary>
        public BranchNode Node { get; set; }
        /// <summary>
        /// Template part whose PartType and settings drive every calculation. When it is null, both
        /// dispatch methods report and return false.
        /// </summary>
        public VmPart Part { get; set; }
        /// <summary>
        /// Links and structures of the pipe that ends at this part. It is null until
        /// CreateOrUpdatePipes or GetMinMaxCoverPipes first runs, and DeletePipe sets it back to
        /// null.
        /// </summary>
        public ServiceConnectionGraph PipeGraph { get; set; }

        /// <summary>
        /// Creates a fresh runtime instance for a template part, with a new Id and with no node or
        /// pipe graph yet. The dispatch methods fill those in.
        /// </summary>
        public CustomPart(VmPart part)
        {
            Id = Guid.NewGuid();
            PartId = part.Id;
            Part = part;
            Node = null;
            PipeGraph = null;
        }

        /// <summary>
        /// Rebuilds an instance from its stored model, keeping the stored Id and PartId rather than
        /// creating new ones.
        /// </summary>
        public CustomPart(VmServiceConnectionCustom vmServConnCustom, MCustomPart mCustomPart, MServiceConnectionBase mServConnBase)
        {
            Id = mCustomPart.Id;
            PartId = mCustomPart.PartId;
            // Part is null when the template is not a VmTemplateCustom or has no part with the
            // stored PartId. Later processing then stops at the null check in the dispatch
            // methods.
            Part =
                (vmServConnCustom.Template as VmTemplateCustom)?
                .Parts.FirstOrDefault(p => p.Id == mCustomPart.PartId);
            // Each restore gets its own lookup dictionaries, so the nodes and links rebuilt here
            // are not shared with those of other parts.
            var nodesDict = new Dictionary<Guid, BranchNode>();
            var linksDict = new Dictionary<Guid, BranchLink>();
            // Node and PipeGraph stay null when the stored model has none, just as in a freshly
            // created part.
            Node = mCustomPart.Node != null ?
                new BranchNode(mCustomPart.Node, mServConnBase, nodesDict, linksDict) : null;
            PipeGraph = mCustomPart.PipeGraph != null ?
                new ServiceConnectionGraph(mCustomPart.PipeGraph, vmServConnCustom) : null;
        }

        /// <summary>
        /// Variant that rebuilds the node from an MCustomPartGraph instead of a service-connection
        /// base. Unlike the previous constructor, it builds Node and PipeGraph without checking the
        /// stored values for null.
        /// </summary>
        public CustomPart(VmServiceConnectionCustom vmServConnCustom, MCustomPart mCustomPart, MCustomPartGraph mCustomPartGraph)
        {
            Id = mCustomPart.Id;
            PartId = mCustomPart.PartId;
            Part =
                (vmServConnCustom.Template as VmTemplateCustom)?
                .Parts.FirstOrDefault(p => p.Id == mCustomPart.PartId);
            var nodesDict = new Dictionary<Guid, BranchNode>();
            var linksDict = new Dictionary<Guid, BranchLink>();
            Node = new BranchNode(mCustomPart.Node, mCustomPartGraph, nodesDict, linksDict);
            PipeGraph = new ServiceConnectionGraph(mCustomPart.PipeGraph, vmServConnCustom);
        }

        /// <summary>
        /// Entry point for building or updating this part in the drawing. It returns true when the
        /// part was placed, or when it was deliberately skipped; it returns false after writing a
        /// message when a required setting, node or location is missing.
        /// </summary>
        public bool TryCreateOrUpdatePart(Guid graphId, Network lateralNetwork, Polyline mainBranchPolyline, Branch mainBranch, VmPartSelect structureIntermediateSelect, ObjectId surfObjId, ref Dictionary<Guid, CustomPart> structureCustomData, VmTemplateCustom templateCustom, List<Guid> visitedPartIds, VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds, VmServiceConnectionBase vmServConnCustom)
        {
            if (Part == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }

            // The part is recorded as entered before the dispatch. A connection structure that is
            // reached again through recursion is then found in visitedPartIds instead of being
            // processed endlessly.
            visitedPartIds.Add(this.Part.Id);

            Utils.WriteDebugMessage("Processing custom part: " + this.Part.Name, "TryCreateOrUpdatePart");

            switch (Part.PartType)
            {
                case SCSettings.Enums.ServiceConnectionPartType.StructureStart:
                    return TryCreateOrUpdateStructureStart(graphId, lateralNetwork, mainBranch, ref structureCustomData, vmServConnCustom);

                case SCSettings.Enums.ServiceConnectionPartType.StructureIntermediate:
                    return TryCreateOrUpdateStructureIntermediate(graphId, lateralNetwork, mainBranchPolyline, mainBranch, surfObjId, structureIntermediateSelect, ref structureCustomData, templateCustom, visitedPartIds, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);

                case SCSettings.Enums.ServiceConnectionPartType.StructureEnd:
                    return TryCreateOrUpdateStructureEnd(graphId, lateralNetwork, mainBranch, mainBranchPolyline, structureIntermediateSelect, ref structureCustomData, templateCustom, surfObjId, visitedPartIds, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);

                case SCSettings.Enums.ServiceConnectionPartType.Pipe:
                    return TryCreateOrUpdatePipe(graphId, lateralNetwork, mainBranch, mainBranchPolyline, structureIntermediateSelect, ref structureCustomData, templateCustom, visitedPartIds, surfObjId, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);
            }
            // Any part type not handled above produces false without a message.
            return false;
        }

        /// <summary>
        /// The start structure sits on the main branch's start node as a vertex, at the branch's
        /// start centerline elevation. No other part has to be processed first.
        /// </summary>
        private bool TryCreateOrUpdateStructureStart(Guid graphId, Network lateralNetwork, Branch mainBranch, ref Dictionary<Guid, CustomPart> structureCustomData, VmServiceConnectionBase vmServConnCustom)
        {
            if (!(Part is VmStructure startStructure))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }
            // CheckNode either creates the node or moves the existing one and sets HasMoved.
            // Because of this, a second pass over the same CustomPart updates the node in place.
            CheckNode(mainBranch.StartNode.Location, true, mainBranch.StartCenterlinePipeElevation);
            // Dictionary.Add throws when the key is already present. Each structure part can
            // therefore be registered only once per dictionary, so a pass needs a fresh
            // dictionary.
            structureCustomData.Add(startStructure.Id, this); // all part nodes are created and added to dictionary
            if (Node == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                return false;
            }
            // Creates or updates the drawing structure at the node, using the part's structure
            // selection. The part name is passed along for messages.
            Node.CheckStructure(graphId, lateralNetwork, startStructure.StructurePartSelect, Part.Name, vmServConnCustom);
            return true;
        }

        /// <summary>
        /// Places an intermediate structure relative to its connection structure, which must
        /// already be placed or can be placed recursively. Optionally, it then builds the pipe from
        /// the connection structure to this one.
        /// </summary>
        private bool TryCreateOrUpdateStructureIntermediate(Guid graphId, Network lateralNetwork, Polyline mainBranchPolyline, Branch mainBranch, ObjectId surfObjId, VmPartSelect structureIntermediateSelect, ref Dictionary<Guid, CustomPart> structureCustomData, VmTemplateCustom templateCustom, List<Guid> visitedPartIds, VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds, VmServiceConnectionBase vmServConnCustom)
        {
            var part = Part;

            if (!(part is VmStructure intermediateStructure))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }

            // GeometryType selects the placement rule: a station offset along the branch for the
            // six line-like types, a slope meeting the ground surface for Surface, or the meeting
            // point of two graded lines for StaElevPoint. Other values fall through to false.
            switch (intermediateStructure.GeometryType.Value)
            {
                case SCSettings.Enums.StructureGeometryType.Normal:
                case SCSettings.Enums.StructureGeometryType.Line:
                case SCSettings.Enums.StructureGeometryType.HorizontalAngle:
                case SCSettings.Enums.StructureGeometryType.VerticalHorizontalAngle:
                case SCSettings.Enums.StructureGeometryType.IncrementalLine:
                case SCSettings.Enums.StructureGeometryType.AbsoluteLine:

                    // The six line-like types are all placed the same way here: a station offset
                    // DeltaX and an elevation offset DeltaY from the connection structure.
                    if (intermediateStructure.ConnectionStructure == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                        return false;

                    }

                    // The connection structure must have its node before this one can be measured
                    // from it.
                    if (!structureCustomData.TryGetValue(intermediateStructure.ConnectionStructure.Id, out _))
                    {
                        // A connection structure that was already entered but is not yet
                        // registered means the parts refer to each other in a loop. This part is
                        // then skipped with true and no node is placed.
                        if (visitedPartIds.Contains(intermediateStructure.ConnectionStructure.Id)) return true;

                        // The connection structure is looked up among all template parts, not only
                        // structures, by its Id.
                        var structure = templateCustom.Parts.FirstOrDefault(p => p.Id == intermediateStructure.ConnectionStructure.Id);
                        if (structure == null)
                        {
                            Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound, intermediateStructure.Name);
                            return false;
                        }

                        // The temporary CustomPart registers itself in structureCustomData during
                        // its own processing. That dictionary entry is the only place it is kept.
                        var customPart = new CustomPart(structure);

                        // When this recursive call succeeds, the retry below finds the connection
                        // structure in the dictionary and continues to the placement steps.
                        if (!customPart.TryCreateOrUpdatePart(graphId, lateralNetwork, mainBranchPolyline, mainBranch, structureIntermediateSelect, surfObjId, ref structureCustomData, templateCustom, visitedPartIds, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom))
                        {
                            Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotCalculated, intermediateStructure.Name);
                            return false;
                        }

                        //try again
                        return TryCreateOrUpdateStructureIntermediate(graphId, lateralNetwork, mainBranchPolyline, mainBranch, surfObjId, structureIntermediateSelect, ref structureCustomData, templateCustom, visitedPartIds, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);
                    }

                    // A registered connection structure can still lack a node, for example when it
                    // was restored without one.
                    if (structureCustomData[intermediateStructure.ConnectionStructure.Id].Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                        return false;
                    }

                    // Projects the connection node onto the branch polyline and takes the distance
                    // along the polyline to that projected point. This gives the connection
                    // structure's station.
                    var stationAtStart = mainBranchPolyline.GetDistAtPoint(
                        mainBranchPolyline.GetClosestPointToProjected(structureCustomData[intermediateStructure.ConnectionStructure.Id].Node.Location));

                    // Example: the connection node projects to station 12.5, so DeltaX 3 places
                    // this node at 15.5. A DeltaX of 0 gives 12.51, which keeps the two nodes from
                    // sharing a station.
                    var staConnStructLocation = stationAtStart + (intermediateStructure.DeltaX == 0 ? 0.01 : intermediateStructure.DeltaX);

                    // The station is turned into a point on the main branch. It fails when the
                    // station cannot be located on the branch, for example past its end.
                    var success = mainBranch.TryGetPointAlongBranch(mainBranchPolyline, staConnStructLocation, out Point3d loc);
                    if (!success)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToFindLocation);
                        return false;
                    }

                    // The node is placed as a non-vertex, and its elevation is taken relative to
                    // the connection node. Example: a connection centerline of 100.00 with DeltaY
                    // −0.40 gives 99.60.
                    CheckNode(loc, false, structureCustomData[intermediateStructure.ConnectionStructure.Id].Node.PipeCenterlineElevation + intermediateStructure.DeltaY);
                    // Registration comes after placement, so any part that looks this one up finds
                    // a node that is already positioned.
                    structureCustomData.Add(intermediateStructure.Id, this); // all part nodes are created and added to dictionary

                    if (Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                        return false;
                    }

                    // Unlike the start structure, the label passed for messages is the part-name
                    // prefix followed by the part name.
                    Node.CheckStructure(graphId, lateralNetwork, intermediateStructure.StructurePartSelect, UIStringsAlias.WriteMessagePartName + " " + Part.Name, vmServConnCustom);

                    // With AddPipe off, any pipe left from an earlier pass is removed, while the
                    // structure is kept.
                    if (!intermediateStructure.AddPipe)
                    {
                        DeletePipe();
                        return true;
                    }

                    // Both ends of the pipe must be structure parts, because each supplies the
                    // structure selection for its end of the pipe.
                    if (structureCustomData[intermediateStructure.ConnectionStructure.Id].Part is not VmStructure startStructureVm)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound);
                        return false;
                    }

                    if (Part is not VmStructure endStructureVm)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound);
                        return false;
                    }

                    // The pipe runs from the connection structure's node (start) to this node
                    // (end). It is stored in this part's PipeGraph.
                    CreateOrUpdatePipes(graphId, lateralNetwork, startStructureVm.StructurePartSelect, endStructureVm.StructurePartSelect, structureIntermediateSelect, intermediateStructure.PipePartSelect, mainBranchPolyline, structureCustomData[intermediateStructure.ConnectionStructure.Id], this, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);
                    return true;

                // Surface placement needs a valid surface id, and a connection structure that is
                // already registered. Unlike the cases above, this branch does not process a
                // missing connection structure recursively.
                case SCSettings.Enums.StructureGeometryType.Surface:
                    if (!surfObjId.IsValid())
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageSurfaceNotProvided, intermediateStructure.Name);
                        return false;
                    }

                    if (intermediateStructure == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, UIStringsAlias.Unknown);
                        return false;
                    }
                    if (intermediateStructure.ConnectionStructure == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                        return false;
                    }
                    // A missing entry here means the connection structure has not been processed
                    // yet in this pass.
                    if (!structureCustomData.TryGetValue(intermediateStructure.ConnectionStructure.Id, out var connectionStructureDataSurf))
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                        return false;
                    }
                    // Places this node where the graded line from the connection structure meets
                    // the surface, or beside the connection structure in the special cases that
                    // TryGetSurfaceNode handles.
                    if (!TryGetSurfaceNode(mainBranchPolyline, surfObjId, intermediateStructure, connectionStructureDataSurf))
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToFindSurfaceTarget);
                        return false;
                    }
                    // Registration happens only after the surface target was found. A failed
                    // search leaves this part unregistered.
                    structureCustomData.Add(intermediateStructure.Id, this); // all part nodes are created and added to dictionary           

                    if (Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                        return false;
                    }
                    Node.CheckStructure(graphId, lateralNetwork, intermediateStructure.StructurePartSelect, UIStringsAlias.WriteMessagePartName + " " + Part.Name, vmServConnCustom);

                    // As in the line-like case, turning AddPipe off removes only the pipe, and the
                    // structure just checked stays in place.
                    if (!intermediateStructure.AddPipe)
                    {
                        DeletePipe();
                        return true;
                    }

                    if (connectionStructureDataSurf.Part is not VmStructure startStructureVmSurf)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound);
                        return false;
                    }

                    // The pipe starts at the connection structure. The selections are passed in
                    // this order: the connection's structure selection, the caller's intermediate
                    // selection, and this part's own structure selection.
                    CreateOrUpdatePipes(graphId, lateralNetwork, startStructureVmSurf.StructurePartSelect, structureIntermediateSelect, intermediateStructure.StructurePartSelect, intermediateStructure.PipePartSelect, mainBranchPolyline, connectionStructureDataSurf, this, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);
                    return true;

                // Station and elevation both come from the point where two graded lines meet. One
                // line starts at the connection structure and the other at the intersection-point
                // structure.
                case SCSettings.Enums.StructureGeometryType.StaElevPoint:
                    var intitialFound = TryGetIntersectionPoint(mainBranchPolyline, structureCustomData, intermediateStructure,
                       out CustomPart connectionStructureData, out CustomPart connectionStructureIntersectionData, out Point2d lastStaElev);

                    // TryGetIntersectionPoint has already written the reason for any failure.
                    if (!intitialFound) return false;

                    // lastStaElev.X is used as a station along the main branch, and lastStaElev.Y
                    // becomes the centerline elevation.
                    var success2 = mainBranch.TryGetPointAlongBranch(mainBranchPolyline, lastStaElev.X, out Point3d loc2);
                    if (!success2)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToFindIntersectionLocation);
                        return false;
                    }
                    // Because of the StaElevPoint rule, a node for this structure is placed even
                    // when its structure is later omitted.
                    CheckNode(loc2, false, lastStaElev.Y);
                    structureCustomData.Add(intermediateStructure.Id, this); // all part nodes are created and added to dictionary


                    // With OmitStructure set, the drawing structure and pipe are erased, but the
                    // part stays registered. Other parts can then still use its location and
                    // elevation.
                    if (intermediateStructure.OmitStructure)
                    {
                        DeleteStructure();
                        DeletePipe();
                        return true;
                    }

                    // Checks or creates the drawing structure at the node, when a node exists.
                    Node?.CheckStructure(graphId, lateralNetwork, intermediateStructure.StructurePartSelect, UIStringsAlias.WriteMessagePartName + " " + Part.Name, vmServConnCustom);

                    if (!intermediateStructure.AddPipe)
                    {
                        DeletePipe();
                        return true;
                    }

                    // Either a null connection result or a connection part that is not a structure
                    // ends the branch here with a message.
                    if (connectionStructureData?.Part is not VmStructure startStructureVm2)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound);
                        return false;
                    }

                    // The pipe runs from the connection structure to this intersection node, with
                    // this part's pipe selection.
                    CreateOrUpdatePipes(graphId, lateralNetwork, startStructureVm2.StructurePartSelect, structureIntermediateSelect, intermediateStructure.StructurePartSelect, intermediateStructure.PipePartSelect, mainBranchPolyline, connectionStructureData, this, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);
                    return true;
            }

            // Reached only for geometry types without a case above.
            return false;
        }

        /// <summary>
        /// Finds the station and elevation where a line graded at Slope from the connection
        /// structure meets a line graded at SlopeIntersection from the intersection-point
        /// structure. Both structures must already be registered with nodes.
        /// </summary>
        private static bool TryGetIntersectionPoint(Polyline mainBranchPolyline, Dictionary<Guid, CustomPart> structureCustomData, VmStructure intermediateStructure, out CustomPart connectionStructureData, out CustomPart connectionStructureIntersectionData, out Point2d lastStaElev)
        {
            // Both reference structures must be set in the template before anything is looked up.
            if (intermediateStructure.ConnectionStructureIntersectionPoint == null || intermediateStructure.ConnectionStructure == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageIntersectionStructuresNotSet, intermediateStructure.Name);
                lastStaElev = default;
                connectionStructureData = null;
                connectionStructureIntersectionData = null;
                return false;
            }

            // An end structure whose elevation comes from a slope percentage is refused as the
            // intersection point.
            if (intermediateStructure.ConnectionStructureIntersectionPoint.PartType == SCSettings.Enums.ServiceConnectionPartType.StructureEnd &&
                intermediateStructure.ConnectionStructureIntersectionPoint.EndStructureElevMode.Value ==
                SCSettings.Enums.EndStructureElevationMode.SlopePercentage)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageEndStructureSlopeIntersectionPoint, intermediateStructure.Name);
                lastStaElev = default;
                connectionStructureData = null;
                connectionStructureIntersectionData = null;
                return false;
            }

            // Unlike the intermediate line-like case, missing references are not processed
            // recursively here. They must already be in the dictionary.
            if (!structureCustomData.TryGetValue(intermediateStructure.ConnectionStructure.Id, out connectionStructureData))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                lastStaElev = default;
                connectionStructureData = null;
                connectionStructureIntersectionData = null;
                return false;
            }

            // connectionStructureData has been found by this point, so only lastStaElev needs a
            // default before returning.
            if (!structureCustomData.TryGetValue(intermediateStructure.ConnectionStructureIntersectionPoint.Id, out connectionStructureIntersectionData))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                lastStaElev = default;
                return false;
            }

            // Both nodes are needed, because each provides the station and elevation that one line
            // starts from.
            if (connectionStructureData.Node == null || connectionStructureIntersectionData.Node == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                lastStaElev = default;
                return false;
            }

            // Each node becomes a station/elevation pair measured along the main branch polyline.
            // X is compared with stations and Y is an elevation.
            var connectionStaElev = connectionStructureData.Node.GetVmPoint2dStationElevation(mainBranchPolyline);
            var connectionIntersectionStaElev = connectionStructureIntersectionData.Node.GetVmPoint2dStationElevation(mainBranchPolyline);

            string error = null;
            // Slopes are stored in percent and passed as ratios. For example, a Slope of 2 becomes
            // 0.02 and a SlopeIntersection of −1.5 becomes −0.015. The error text is only examined
            // after the nudges below.
            lastStaElev =
                UtilsUI.GetIntersectionPoint(connectionStaElev, intermediateStructure.Slope / 100, connectionIntersectionStaElev, intermediateStructure.SlopeIntersection / 100,
                out error).ToPoint2d();

            Utils.WriteDebugMessage("lastStaElev " + lastStaElev, "TryGetIntersectionPoint");
            Utils.WriteDebugMessage("connectionStaElev " + connectionStaElev, "TryGetIntersectionPoint");
            Utils.WriteDebugMessage("connectionIntersectionStaElev " + connectionIntersectionStaElev, "TryGetIntersectionPoint");

            // dir is +1 when the connection structure's station lies before the intersection
            // structure's station, and −1 otherwise. It points from the connection structure
            // toward the intersection structure.
            var dir = connectionStaElev.X < connectionIntersectionStaElev.X ? 1 : -1;
            // A result on the connection structure's station is moved 0.00005 toward the
            // intersection structure. Example: stations 10 and 30 with a result at 10 give
            // 10.00005.
            if (connectionStaElev.X.IsClose(lastStaElev.X))
            {
                lastStaElev = new Point2d(lastStaElev.X + dir * 0.00005, lastStaElev.Y);
            }

            // A result on the intersection structure's station is moved 0.00005 back toward the
            // connection structure, so the new node does not sit at either reference station.
            if (connectionIntersectionStaElev.X.IsClose(lastStaElev.X))
            {
                lastStaElev = new Point2d(lastStaElev.X - dir * 0.00005, lastStaElev.Y);
            }

            // Any error text makes the method fail after reporting. lastStaElev still holds the
            // computed and nudged point.
            if (!string.IsNullOrEmpty(error))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageErrorFindingIntersectionPoint, 
                    error, UIStringsAlias.WriteMessageName+":", intermediateStructure.Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Places this node where a line from the connection centerline, graded at Slope percent
        /// along the main branch, first reaches the TIN surface. It returns false when there is no
        /// connection node, no TIN surface, or no crossing.
        /// </summary>
        private bool TryGetSurfaceNode(Polyline mainBranchPolyline, ObjectId surfObjId, VmStructure intermediateStructure, CustomPart connectionStructureData)
        {
            TinSurface surface;
            // The connection node is required both for its location and for its centerline
            // elevation, which is where the graded line starts.
            if (connectionStructureData.Node != null)
            {
                surface = surfObjId.GetObject(OpenMode.ForRead) as TinSurface;
                if (surface == null)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // Ground elevation directly at the connection structure. The checks below compare it
            // with the connection centerline elevation.
            var connectionStructElev = surface.GetSurfaceElevationAtPoint(connectionStructureData.Node.Location);

            // A vertical intersection, or an infinite slope, places the node at the surface
            // elevation 0.01 units from the connection node along the polyline's direction at that
            // point, without sampling the surface.
            if (intermediateStructure.IsSlopeIntersectionVertical || double.IsInfinity(intermediateStructure.Slope))
            {
                // The tangent of the polyline at the point nearest the connection node gives a
                // plan angle, measured in the default XY plane.
                var polarAngle =
                    mainBranchPolyline.GetFirstDerivative(mainBranchPolyline.GetClosestPointTo(connectionStructureData.Node.Location, false))
                    .AngleOnPlane(new Plane());

                CheckNode(connectionStructureData.Node.Location.GetPolarPoint(0.01, polarAngle), false, connectionStructElev);
                return true;
            }

            // When the centerline already lies at ground level at the connection structure, the
            // node is placed there at that elevation.
            if (connectionStructElev.IsClose(connectionStructureData.Node.PipeCenterlineElevation))
            {
                CheckNode(connectionStructureData.Node.Location, false, connectionStructElev);
                return true;
            }

            // A positive slope samples the surface from the connection structure to the polyline's
            // end. Otherwise it samples from the polyline's start up to the connection structure,
            // and that piece is reversed below.
            using (var path = intermediateStructure.Slope > 0 ? 
                mainBranchPolyline.GetPartialPolyline(connectionStructureData.Node.Location, mainBranchPolyline.EndPoint) :
                mainBranchPolyline.GetPartialPolyline(mainBranchPolyline.StartPoint, connectionStructureData.Node.Location))
            {
                if (!(intermediateStructure.Slope > 0))
                {
                    // Only the path that ends at the connection structure is reversed before
                    // surface sampling, so station 0 always lies at the connection structure.
                    path.ReverseCurve();
                }
                // The temporary path is added to model space because the surface sampling takes an
                // ObjectId. It is erased again right after sampling.
                path.AddToModelSpace();
                // get surface data
                var surfaceData = surface.GetSurfaceDataAlongPolyline(path.ObjectId);
                // The samples are kept after the path entity is erased. The path's Length and
                // GetPointAtDist are still read below.
                path.Erase();

                // descending is true when the ground at the connection structure lies below the
                // pipe centerline.
                bool descending = connectionStructElev < connectionStructureData.Node.PipeCenterlineElevation;
                // The graded line's elevation at the end of the path. Example: a path length of 40
                // at Slope −2 from centerline 100.0 gives 100.0 − 0.8 = 99.2.
                var endElev = path.Length * (intermediateStructure.Slope / 100) + connectionStructureData.Node.PipeCenterlineElevation;
                // The graded line is drawn in a station/elevation plane, where X is the station
                // along the path and Y is the elevation. Each surface segment is intersected with
                // it in that plane.
                using (var newLine = new Line(new Point3d(0, connectionStructureData.Node.PipeCenterlineElevation, 0), new Point3d(path.Length, endElev, 0)))
                {
                    // Consecutive surface samples form segments, so n samples give n − 1 segments.
                    // With fewer than two samples the loop does nothing and the method returns
                    // false.
                    for (int i = 0; i < surfaceData.Count - 1; i++)
                    {
                        var startData = surfaceData[i];
                        var startPoint = startData.loc;
                        var startStation = startData.station;
                        var endData = surfaceData[i + 1];
                        // Graded-line elevation at this segment's end station. Example: station 10
                        // at Slope −2 from centerline 100.0 gives 99.8.
                        var endSlopeElev = endData.station * (intermediateStructure.Slope / 100) + connectionStructureData.Node.PipeCenterlineElevation;

                        // When the surface already matches the graded line at the end sample, that
                        // sample point becomes the node, with no intersection needed.
                        if (endData.loc.Z.IsClose(endSlopeElev))
                        {
                            CheckNode(endData.loc, false, endData.loc.Z);
                            return true;
                        }
                        // When descending, a segment is skipped if the graded line's end elevation
                        // is above both the segment's start and end surface elevations.
                        if (descending && endSlopeElev.IsGreaterThan(startPoint.Z) && endSlopeElev.IsGreaterThan(endData.loc.Z))
                            continue;
                        // The mirror rule for ascending: a segment is skipped if the graded line's
                        // end elevation is below both of the segment's surface elevations.
                        if (!descending && endSlopeElev.IsLessThan(startPoint.Z) && endSlopeElev.IsLessThan(endData.loc.Z))
                            continue;

                        // The segment is rebuilt in the same station/elevation plane as the graded
                        // line, so both lines can be intersected in 2D.
                        using (var surfaceLine = new Line(new Point3d(startStation, startPoint.Z, 0), new Point3d(endData.station, endData.loc.Z, 0)))
                        {

                            // The first segment that yields an intersection with the graded line
                            // decides the node. Later segments are not examined.
                            if (surfaceLine.TryGetIntersectPoint(newLine, out var intersect))
                            {
                                // The intersection station is turned back into a plan point on the
                                // path, and that point and the node take the intersection
                                // elevation.
                                CheckNode(path.GetPointAtDist(intersect.X).ToElev(intersect.Y), false, intersect.Y);
                                return true;
                            }
                        }
                    }
                }
            }

            // Reached when no segment crossed or touched the graded line along the sampled path.
            return false;
        }

        /// <summary>
        /// Places the end structure on the last node of the main branch and sets its elevation
        /// according to EndStructureElevMode. It then optionally runs a pipe from the connection
        /// structure to it.
        /// </summary>
        private bool TryCreateOrUpdateStructureEnd(Guid graphId, Network lateralNetwork, Branch mainBranch, Polyline mainBranchPolyline, VmPartSelect structureIntermediateSelect, ref Dictionary<Guid, CustomPart> structureCustomData, VmTemplateCustom templateCustom, ObjectId surfObjId, List<Guid> visitedPartIds, VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds, VmServiceConnectionBase vmServConnCustom)
        {
            if (Part is not VmStructure endStructure)
            {
                return false;
            }
            // The end node starts as a vertex at the branch's last node with elevation 0.
            // TryCalculateStructureEnd then overwrites the elevation for each handled mode.
            CheckNode(mainBranch.StartNode.GetLastBranchNode(new HashSet<Guid>(), mainBranch.Id).Location, true, 0);

            // Besides setting the elevation and registering this part, this call returns the
            // connection structure, which is null when none is configured.
            if (!TryCalculateStructureEnd(graphId, lateralNetwork, mainBranch, mainBranchPolyline, ref structureCustomData, endStructure, templateCustom, visitedPartIds, structureIntermediateSelect, surfObjId, conflictParams, mainPipeObjId, visitedConflictObjIds, out CustomPart connectionStructureData, vmServConnCustom))
            {
                return false;
            }

            // With AddPipe off or no connection structure, any old pipe is removed and true is
            // returned, since the end node was placed.
            if (!endStructure.AddPipe || connectionStructureData == null)
            {
                DeletePipe();
                return true;
            }

            // A connection part that is not a structure ends the method with false and no message.
            if (connectionStructureData.Part is not VmStructure connectedStructureVm)
            {
                return false;
            }
            // The pipe runs from the connection structure (start) to this end structure, with the
            // end structure's pipe selection.
            CreateOrUpdatePipes(graphId, lateralNetwork, connectedStructureVm.StructurePartSelect, endStructure.StructurePartSelect, structureIntermediateSelect, endStructure.PipePartSelect, mainBranchPolyline, connectionStructureData, this, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);
            return true;
        }

        /// <summary>
        /// Sets the end node's centerline elevation by the configured mode and registers this part.
        /// It first makes sure the connection structure, when one is set, has been processed.
        /// </summary>
        private bool TryCalculateStructureEnd(Guid graphId, Network lateralNetwork, Branch mainBranch, Polyline mainBranchPolyline, ref Dictionary<Guid, CustomPart> structureCustomData, VmStructure endStructure, VmTemplateCustom templateCustom, List<Guid> visitedPartIds, VmPartSelect structureIntermediateSelect, ObjectId surfObjId, VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds, 
            out CustomPart connectionStructureData, VmServiceConnectionBase vmServConnBase = null)
        {
            // connectionStructureData stays null when no connection structure is configured. Only
            // the SlopePercentage mode requires one.
            connectionStructureData = null;
            // Only a connection structure that is not yet registered triggers recursive
            // processing.
            if (endStructure.ConnectionStructure != null)
            {
                // When it is not yet registered, the connection structure is processed through
                // TryCreateOrUpdatePart, and then this method runs again to pick it up from the
                // dictionary.
                if (!structureCustomData.TryGetValue(endStructure.ConnectionStructure.Id, out connectionStructureData))
                {
                    var structure = templateCustom.Parts.FirstOrDefault(p => p.Id == endStructure.ConnectionStructure.Id);
                    if (structure == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound, endStructure.Name);
                        return false;
                    }
                    var customPart = new CustomPart(structure);

                    if (!customPart.TryCreateOrUpdatePart(graphId, lateralNetwork, mainBranchPolyline, mainBranch, structureIntermediateSelect, surfObjId, ref structureCustomData, templateCustom, visitedPartIds, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnBase))
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound, endStructure.Name);
                        return false;
                    }

                    // On the second run the lookup above succeeds, so the mode switch below is
                    // reached with the connection structure found.
                    return TryCalculateStructureEnd(graphId, lateralNetwork, mainBranch, mainBranchPolyline, ref structureCustomData, endStructure, templateCustom, visitedPartIds, structureIntermediateSelect, surfObjId, conflictParams, mainPipeObjId, visitedConflictObjIds, out connectionStructureData);
                }
            }

            // Each handled mode sets the elevation and registers this part. An unhandled mode
            // leaves the elevation at 0 and returns false.
            switch (endStructure.EndStructureElevMode.Value)
            {
                // The elevation is carried from the connection structure along the branch at
                // EndSlope percent.
                case SCSettings.Enums.EndStructureElevationMode.SlopePercentage:
                    if (endStructure.ConnectionStructure == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, endStructure.Name);
                        return false;
                    }

                    // Both the connection node and this part's node are needed to measure the run
                    // between them along the branch.
                    if (connectionStructureData?.Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, endStructure.Name);
                        return false;
                    }

                    if (Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                        return false;
                    }

                    // The run is the main-branch polyline between the two node locations. A null
                    // partial polyline ends with false.
                    using (var path = mainBranchPolyline.GetPartialPolyline(connectionStructureData.Node.Location, Node.Location))
                    {
                        if (path == null)
                        {
                            return false;
                        }
                        // Example: a run of 30 at EndSlope 2 gives a change of 0.6. A connection
                        // centerline of 98.4 then puts the end at 99.0.
                        var elevationChange = path.Length * endStructure.EndSlope / 100;

                        Node.PipeCenterlineElevation = connectionStructureData.Node.PipeCenterlineElevation + elevationChange;

                        // This Add is inside the using block, so the part is registered before the
                        // partial polyline is disposed.
                        structureCustomData.Add(endStructure.Id, this); // all part nodes are created and added to dictionary
                    }

                    return true;
                // The centerline is set EndCover below the ground at the last branch node. With no
                // valid TIN surface, the branch node's current SurfaceElevation is used.
                case SCSettings.Enums.EndStructureElevationMode.MinStructureCover:
                    // The same last branch node that CheckNode placed this node on. Its
                    // SurfaceElevation is updated in place when a TIN surface is available.
                    var testStructure = mainBranch.StartNode.GetLastBranchNode(new HashSet<Guid>(), mainBranch.Id);

                    if (surfObjId.IsValid())
                    {
                        var surface = surfObjId.GetObject(OpenMode.ForRead) as TinSurface;
                        if (surface != null)
                            testStructure.SurfaceElevation = surface.GetSurfaceElevationAtPoint(testStructure.Location);
                    }

                    if (Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                        return false;
                    }
                    // Example: a surface elevation of 102.0 and an EndCover of 1.5 give a
                    // centerline of 100.5.
                    Node.PipeCenterlineElevation = testStructure.SurfaceElevation - endStructure.EndCover;
                    structureCustomData.Add(endStructure.Id, this); // all part nodes are created and added to dictionary
                    return true;
                // The end elevation is taken directly from EndElevation.
                case SCSettings.Enums.EndStructureElevationMode.ElevationPoint:
                    if (Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageNoAutodeskConnPointsFound);
                        return false;
                    }
                    // Only the Y of this point is used, so the elevation equals EndElevation.
                    var endItp = new Point2d(mainBranch.Length, endStructure.EndElevation);
                    Node.PipeCenterlineElevation = endItp.Y;
                    structureCustomData.Add(endStructure.Id, this); // all part nodes are created and added to dictionary
                    return true;
                // The elevation is taken from the nearest connection-point block in the drawing.
                case SCSettings.Enums.EndStructureElevationMode.AutodeskConnectionPoint:
                    // Gathers every block reference named ADSK_CONNECTION_POINT in the drawing. An
                    // empty result fails before any distance test.
                    var autodeskBlocks = GenACADFunctionsAlias.GetBlockReferencesByName("ADSK_CONNECTION_POINT");
                    if (autodeskBlocks.Count == 0)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageNoAutodeskConnPointsFound);
                        return false;
                    }

                    BlockReference foundConn = null;
                    // Tracks the smallest horizontal distance found so far. Because the test is
                    // strictly less than, the first of several equally near blocks is kept.
                    var minVertDist = double.MaxValue;
                    if (Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageNoAutodeskConnPointsFound);
                        return false;
                    }
                    // Entries that do not open as block references are skipped.
                    foreach (var id in autodeskBlocks)
                    {
                        if (!(id.GetObject(OpenMode.ForRead) is BlockReference connBlock)) continue;

                        // Only plan distance counts, so a block's height does not affect which
                        // block is chosen.
                        var dist = Node.Location.DistanceToHorizontal(connBlock.Position);
                        // Blocks farther than the test distance are ignored, even when no closer
                        // block exists.
                        if (dist > TestDistanceForAutodeskConnectionPointAndStructures) continue;

                        if (dist < minVertDist)
                        {
                            minVertDist = dist;
                            foundConn = connBlock;
                        }
                    }

                    if (foundConn == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageNoAutodeskConnPointsFound,
                            UIStringsAlias.WriteMessageTestDistance, TestDistanceForAutodeskConnectionPointAndStructures.ToString("0"), UIStringsAlias.WriteMessageUnits);
                        return false;
                    }

                    // The chosen block's insertion Z becomes the end centerline elevation.
                    Node.PipeCenterlineElevation = foundConn.Position.Z;
                    structureCustomData.Add(endStructure.Id, this);
                    return true;
                // The elevation is taken from the nearest existing pipe-network structure within
                // the test distance.
                case SCSettings.Enums.EndStructureElevationMode.ExistingStructure:

                    // Fails when the drawing has no structures, or when this part has no node to
                    // measure from.
                    var structureIds = GenACADFunctionsAlias.GetAllStructures();
                    if (structureIds.Count == 0 || Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageNoStructuresToConnectToFound);
                        return false;
                    }

                    Structure foundStruct = null;
                    var nearestVertDist = double.MaxValue;
                    foreach (var id in structureIds)
                    {
                        // Entries that do not open as Civil 3D structures are skipped.
                        if (!(id.GetObject(OpenMode.ForRead) is Structure structure)) continue;

                        // Structures of the lateral network itself are skipped. When the network
                        // is null, no structure is skipped by this test.
                        if (structure.NetworkId == lateralNetwork?.ObjectId) continue;

                        var dist = Node.Location.DistanceToHorizontal(structure.Position);
                        if (dist > TestDistanceForAutodeskConnectionPointAndStructures) continue;

                        if (dist < nearestVertDist)
                        {
                            nearestVertDist = dist;
                            foundStruct = structure;
                        }
                    }

                    if (foundStruct == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageNoStructuresFoundWithin,
                            TestDistanceForAutodeskConnectionPointAndStructures.ToString("0"), UIStringsAlias.WriteMessageUnits);
                        return false;
                    }

                    // The lowest pipe invert at the matched structure becomes the end centerline
                    // elevation.
                    Node.PipeCenterlineElevation = foundStruct.GetLowestPipeInvert();
                    structureCustomData.Add(endStructure.Id, this);
                    return true;
            }

            // Reached only for an elevation mode without a case above.
            return false;
        }

        /// <summary>
        /// Builds the pipe described by a pipe part between its start and end structures. Either
        /// structure is processed recursively first when it is not yet registered.
        /// </summary>
        private bool TryCreateOrUpdatePipe(Guid graphId, Network lateralNetwork, Branch mainBranch, Polyline mainBranchPolyline, VmPartSelect structureIntermediateSelect, ref Dictionary<Guid, CustomPart> structureCustomData, VmTemplateCustom templateCustom, List<Guid> visitedIds, ObjectId surfObjId, VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds, VmServiceConnectionBase vmServConnCustom)
        {
            if (Part is not VmPipe pipe)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }

            // Both ends must be set on the pipe part. No lookup is attempted otherwise.
            if (pipe.StartStructure == null || pipe.EndStructure == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartOrEndStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                return false;
            }

            // A missing start structure is looked up among the template parts, processed, and then
            // read back from the dictionary.
            if (!structureCustomData.TryGetValue(pipe.StartStructure.Id, out var startCustom))
            {
                var structure = templateCustom.Parts.FirstOrDefault(x => x.Id == pipe.StartStructure.Id);
                if (structure == null)
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                    return false;
                }
                var customPart = new CustomPart(structure);

                if (!customPart.TryCreateOrUpdatePart(graphId, lateralNetwork, mainBranchPolyline, mainBranch, structureIntermediateSelect, surfObjId, ref structureCustomData, templateCustom, visitedIds, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom))
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                    return false;
                }

                // The read-back can still leave startCustom null when processing returned true
                // without registering, as in the loop-skip case. The null check below catches
                // that.
                structureCustomData.TryGetValue(pipe.StartStructure.Id, out startCustom);
            }

            // The end structure is resolved in the same way as the start structure.
            if (!structureCustomData.TryGetValue(pipe.EndStructure.Id, out var endCustom))
            {
                var structure = templateCustom.Parts.FirstOrDefault(x => x.Id == pipe.EndStructure.Id);
                if (structure == null)
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                    return false;
                }
                var customPart = new CustomPart(structure);

                if (!customPart.TryCreateOrUpdatePart(graphId, lateralNetwork, mainBranchPolyline, mainBranch, structureIntermediateSelect, surfObjId, ref structureCustomData, templateCustom, visitedIds, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom))
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                    return false;
                }

                structureCustomData.TryGetValue(pipe.EndStructure.Id, out endCustom);
            }

            // Both structures need nodes, since the pipe path and its slope come from their
            // locations and elevations.
            if (startCustom == null || endCustom == null || startCustom.Node == null || endCustom.Node == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartOrEndStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                return false;
            }

            // Two nodes at the same location would give a pipe of zero length, so this is refused
            // before any geometry is built.
            if (startCustom.Node.Location.IsEqualTo(endCustom.Node.Location))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageZeroLengthPipeFound);
                return false;
            }

            // Both ends must be structure parts, because their structure selections are passed on
            // to the branch builder.
            if (startCustom.Part is not VmStructure vmStart || endCustom.Part is not VmStructure vmEnd)
            {
                return false;
            }

            // The pipe is stored in this pipe part's own PipeGraph. Pipe parts are not added to
            // structureCustomData.
            CreateOrUpdatePipes(graphId, lateralNetwork, vmStart.StructurePartSelect, vmEnd.StructurePartSelect, structureIntermediateSelect, pipe.PipePartSelect, mainBranchPolyline, startCustom, endCustom, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom);
            return true;
        }

        /// <summary>
        /// Creates the node on first use. On later calls it moves the node, sets HasMoved when the
        /// location differs, and overwrites its vertex flag and elevation.
        /// </summary>
        private void CheckNode(Point3d location, bool isVertex, double pipeCenterlineElev)
        {
            // A newly created node is only given its location, vertex flag and elevation here.
            // HasMoved is not set.
            if (Node == null)
            {
                Node = new BranchNode(location, isVertex)
                {
                    PipeCenterlineElevation = pipeCenterlineElev
                };
                return;
            }

            // HasMoved is recomputed on every call, so it reflects only the most recent placement.
            Node.HasMoved = !location.IsEqualTo(Node.Location);
            Node.Location = location;
            Node.IsVertex = isVertex;
            Node.PipeCenterlineElevation = pipeCenterlineElev;
        }

        /// <summary>
        /// Removes the pipe and its structures keyed by this part's node. Dropping PipeGraph makes
        /// the next pipe step build a new graph instead of updating the old one.
        /// </summary>
        private void DeletePipe()
        {
            // There is nothing to remove without a graph, and no key to remove it by without a
            // node.
            if (PipeGraph == null || Node == null) return;
            PipeGraph.DeleteStructuresAndPipes(Node.Id);
            PipeGraph = null;
        }

        /// <summary>
        /// Erases the drawing structure at this part's node, when the node has a valid structure
        /// id.
        /// </summary>
        private void DeleteStructure()
        {
            if (Node == null)
            {
                return;
            }

            // An invalid or unset structure id means there is no drawing object to erase.
            if (!Node.StructureObjId.IsValid()) return;

            // Opening the object for write is needed before Erase can change it.
            var dbObject = Node.StructureObjId.GetObject(OpenMode.ForWrite);
            dbObject.Erase();
        }

        /// <summary>
        /// Builds or refreshes PipeGraph between the two nodes along the polyline. It then slopes
        /// its first branch from the start node's centerline elevation to the end node's centerline
        /// elevation.
        /// </summary>
        private void CreateOrUpdatePipes(Guid graphId, Network lateralNetwork,
            VmPartSelect startStructureSelect, VmPartSelect endStructureSelect, VmPartSelect structureIntermediateSelect, VmPartSelect pipePartSelect, Polyline polyline,
            CustomPart customPartStart, CustomPart customPartEnd, VmConflictParameters conflictParams, ObjectId mainPipeObjId, 
            List<ObjectId> visitedConflictObjIds, VmServiceConnectionBase vmServConnCustom)
        {
            // The first pipe step for this part stores the new graph directly.
            if (PipeGraph == null)
            {
                PipeGraph = Branch.GetLinksBetweenLocations(graphId,
                    polyline,
                    customPartStart.Node,
                    customPartEnd.Node);
            }
            else
            {
                // On later passes a new graph is built between the same nodes and passed to
                // UpdateGraph on the existing PipeGraph.
                var parentalGraph = Branch.GetLinksBetweenLocations(graphId,
                    polyline,
                    customPartStart.Node,
                    customPartEnd.Node);

                PipeGraph.UpdateGraph(parentalGraph);
            }

            // The graph can still be null here when no links were found between the two nodes.
            if (PipeGraph == null)
            {
                return;
            }

            // Only the first branch is used. A zero length would make the slope below a division
            // by zero, so the method reports and returns instead.
            if (PipeGraph.Branches[0].Length == 0)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipeForPart, Part?.Name ?? UIStringsAlias.WriteMessagPartNotFound);
                return;
            }
            if (customPartStart.Node == null || customPartEnd.Node == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                return;
            }
            // The pipe's start elevation is copied from the start structure's node before the
            // branch is built.
            PipeGraph.Branches[0].StartNode.PipeCenterlineElevation =
                customPartStart.Node.PipeCenterlineElevation;
            var dist = PipeGraph.Branches[0].Length;
            // Slope as a ratio, passed on in percent. Example: elevations 100.0 and 99.0 over a
            // length of 50 give −0.02, passed as −2.
            var slope = (customPartEnd.Node.PipeCenterlineElevation -
                      customPartStart.Node.PipeCenterlineElevation) / dist;
            // Creates or updates the drawing pipe and structures of the branch, using the
            // selections, the conflict settings, and both end nodes.
            PipeGraph.Branches[0].UpdateOrCreateBranch(graphId, startStructureSelect, endStructureSelect, structureIntermediateSelect, pipePartSelect, lateralNetwork, slope * 100, conflictParams, mainPipeObjId, visitedConflictObjIds, vmServConnCustom, customPartStart.Node, customPartEnd.Node);
        }

        /// <summary>
        /// Mirrors TryCreateOrUpdatePart but only places nodes and measures pipe cover. The results
        /// build up in minCover and maxCover across all the parts processed with the same
        /// references, and pipeCurves collects the pipe geometry.
        /// </summary>
        public bool TryGetMinMaxCoverPart(Guid graphId, Polyline mainBranchPolyline, Branch mainBranch,
            VmPartSelect structureIntermediateSelect, ObjectId surfObjId, ref Dictionary<Guid, CustomPart> structureCustomData,
            VmTemplateCustom templateCustom, List<Guid> visitedPartIds,
            ref double minCover, ref double maxCover, VmConflictParameters conflictParams, ObjectId mainPipeObjId,
            List<ObjectId> visitedConflictObjIds, List<(Curve3d pipeCurve, Curve3d pipeArea, Polyline connectedLinkPolyline)> pipeCurves, TinSurface tinSurface)
        {
            // As in TryCreateOrUpdatePart, a part not found in the template stops processing with
            // a message.
            if (Part == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }

            // As in the building pass, the part is recorded before dispatch so that recursive
            // lookups can detect loops.
            visitedPartIds.Add(this.Part.Id);

            switch (Part.PartType)
            {
                case SCSettings.Enums.ServiceConnectionPartType.StructureStart:
                    return TryGetMinMaxCoverStructureStart(mainBranch, ref structureCustomData);

                case SCSettings.Enums.ServiceConnectionPartType.StructureIntermediate:
                    return TryGetMinMaxCoverStructureIntermediate(graphId, mainBranchPolyline, mainBranch, surfObjId, structureIntermediateSelect, ref structureCustomData, templateCustom, visitedPartIds, ref minCover, ref maxCover, conflictParams, mainPipeObjId, visitedConflictObjIds, pipeCurves, tinSurface);

                case SCSettings.Enums.ServiceConnectionPartType.StructureEnd:
                    return TryGetMinMaxCoverStructureEnd(graphId, mainBranch, mainBranchPolyline, structureIntermediateSelect, ref structureCustomData, templateCustom, surfObjId, visitedPartIds, ref minCover, ref maxCover, conflictParams, mainPipeObjId, visitedConflictObjIds, pipeCurves, tinSurface);

                case SCSettings.Enums.ServiceConnectionPartType.Pipe:
                    return TryGetMinMaxCoverPipe(graphId, mainBranch, mainBranchPolyline, structureIntermediateSelect, ref structureCustomData, templateCustom, visitedPartIds, surfObjId, ref minCover, ref maxCover, conflictParams, mainPipeObjId, visitedConflictObjIds, pipeCurves, tinSurface);
            }
            return false;
        }

        /// <summary>
        /// Places the start node exactly as the building pass does, but checks no structure.
        /// </summary>
        private bool TryGetMinMaxCoverStructureStart(Branch mainBranch, ref Dictionary<Guid, CustomPart> structureCustomData)
        {
            if (!(Part is VmStructure startStructure))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }
            // The start node's position and elevation come from the main branch start, as in
            // TryCreateOrUpdateStructureStart.
            CheckNode(mainBranch.StartNode.Location, true, mainBranch.StartCenterlinePipeElevation);
            structureCustomData.Add(startStructure.Id, this); // all part nodes are created and added to dictionary

            return true;
        }

        /// <summary>
        /// Places an intermediate node with the same geometry rules as the building pass, then
        /// measures the cover of its pipe instead of building it.
        /// </summary>
        private bool TryGetMinMaxCoverStructureIntermediate(Guid graphId, Polyline mainBranchPolyline, Branch mainBranch,
            ObjectId surfObjId, VmPartSelect structureIntermediateSelect, ref Dictionary<Guid, CustomPart> structureCustomData,
            VmTemplateCustom templateCustom, List<Guid> visitedPartIds, ref double minCover, ref double maxCover, 
            VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds,
            List<(Curve3d pipeCurve, Curve3d pipeArea, Polyline connectedLinkPolyline)> pipeCurves, TinSurface tinSurface)
        {
            var part = Part;

            if (!(part is VmStructure intermediateStructure))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }

            switch (intermediateStructure.GeometryType.Value)
            {
                case SCSettings.Enums.StructureGeometryType.Normal:
                case SCSettings.Enums.StructureGeometryType.Line:
                case SCSettings.Enums.StructureGeometryType.HorizontalAngle:
                case SCSettings.Enums.StructureGeometryType.VerticalHorizontalAngle:
                case SCSettings.Enums.StructureGeometryType.IncrementalLine:
                case SCSettings.Enums.StructureGeometryType.AbsoluteLine:

                    if (intermediateStructure.ConnectionStructure == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                        return false;

                    }

                    // A missing connection structure is processed recursively, as in the building
                    // pass.
                    if (!structureCustomData.TryGetValue(intermediateStructure.ConnectionStructure.Id, out _))
                    {
                        // Unlike the building pass, a loop back to an already entered part makes
                        // the cover calculation fail.
                        if (visitedPartIds.Contains(intermediateStructure.ConnectionStructure.Id)) return false;

                        var structure = templateCustom.Parts.FirstOrDefault(p => p.Id == intermediateStructure.ConnectionStructure.Id);
                        if (structure == null)
                        {
                            Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound, intermediateStructure.Name);
                            return false;
                        }

                        var customPart = new CustomPart(structure);

                        if (!customPart.TryGetMinMaxCoverPart(graphId, mainBranchPolyline, mainBranch, structureIntermediateSelect, surfObjId, ref structureCustomData, templateCustom, visitedPartIds, ref minCover, ref maxCover, conflictParams, mainPipeObjId, visitedConflictObjIds, pipeCurves, tinSurface))
                        {
                            Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotCalculated, intermediateStructure.Name);
                            return false;
                        }

                        //try again
                        return TryGetMinMaxCoverStructureIntermediate(graphId, mainBranchPolyline, mainBranch, surfObjId, structureIntermediateSelect, ref structureCustomData, templateCustom, visitedPartIds, ref minCover, ref maxCover, conflictParams, mainPipeObjId, visitedConflictObjIds, pipeCurves, tinSurface);
                    }

                    if (structureCustomData[intermediateStructure.ConnectionStructure.Id].Node == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound, intermediateStructure.Name);
                        return false;
                    }

                    var stationAtStart = mainBranchPolyline.GetDistAtPoint(
                        mainBranchPolyline.GetClosestPointToProjected(structureCustomData[intermediateStructure.ConnectionStructure.Id].Node.Location));

                    // Same station rule as in the building pass. For example, a projected station
                    // of 12.5 with DeltaX 0 gives 12.51.
                    var staConnStructLocation = stationAtStart + (intermediateStructure.DeltaX == 0 ? 0.01 : intermediateStructure.DeltaX);

                    var success = mainBranch.TryGetPointAlongBranch(mainBranchPolyline, staConnStructLocation, out Point3d loc);
                    if (!success)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToFindLocation);
                        return false;
                    }

                    CheckNode(loc, false, structureCustomData[intermediateStructure.ConnectionStructure.Id].Node.PipeCenterlineElevation + intermediateStructure.DeltaY);
                    structureCustomData.Add(intermediateStructure.Id, this); // all part nodes are created and added to dictionary

                    // Even in this measuring pass, AddPipe off removes any existing pipe from the
                    // drawing.
                    if (!intermediateStructure.AddPipe)
                    {
                        DeletePipe();
                        return true;
                    }

                    if (structureCustomData[intermediateStructure.ConnectionStructure.Id].Part is not VmStructure startStructureVm)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound);
                        return false;
                    }

                    if (Part is not VmStructure endStructureVm)
                    {
                        return false;
                    }

                    // Cover is measured for the run from the connection structure to this node,
                    // with this part's pipe selection.
                    GetMinMaxCoverPipes(graphId, intermediateStructure.PipePartSelect, mainBranchPolyline, structureCustomData[intermediateStructure.ConnectionStructure.Id], this, ref minCover, ref maxCover, pipeCurves, tinSurface);
                    return true;

                // Surface placement works as in the building pass. The connection structure must
                // already be registered.
                case SCSettings.Enums.StructureGeometryType.Surface:
                    if (!surfObjId.IsValid())
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageSurfaceNotProvided, intermediateStructure.Name);
                        return false;
                    }
                    if (intermediateStructure == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, UIStringsAlias.Unknown);
                        return false;
                    }
                    if (intermediateStructure.ConnectionStructure == null)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                        return false;
                    }
                    // No recursive processing here: an unregistered connection structure fails the
                    // calculation.
                    if (!structureCustomData.TryGetValue(intermediateStructure.ConnectionStructure.Id, out var connectionStructureDataSurf))
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotSet, intermediateStructure.Name);
                        return false;
                    }
                    if (!TryGetSurfaceNode(mainBranchPolyline, surfObjId, intermediateStructure, connectionStructureDataSurf))
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToFindSurfaceTarget);
                        return false;
                    }
                    structureCustomData.Add(intermediateStructure.Id, this); // all part nodes are created and added to dictionary           

                    if (!intermediateStructure.AddPipe)
                    {
                        DeletePipe();
                        return true;
                    }

                    if (connectionStructureDataSurf.Part is not VmStructure startStructureVmSurf)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageConnectionStructureNotFound);
                        return false;
                    }

                    // Cover runs from the connection structure to the surface node.
                    GetMinMaxCoverPipes(graphId, intermediateStructure.PipePartSelect, mainBranchPolyline, connectionStructureDataSurf, this, ref minCover, ref maxCover, pipeCurves, tinSurface);
                    return true;

                // StaElevPoint nodes are placed and registered, but no pipe cover is measured for
                // them.
                case SCSettings.Enums.StructureGeometryType.StaElevPoint:
                    var intitialFound = TryGetIntersectionPoint(mainBranchPolyline, structureCustomData, intermediateStructure,
                       out CustomPart connectionStructureData, out CustomPart connectionStructureIntersectionData, out Point2d lastStaElev);

                    if (!intitialFound) return false;

                    var success2 = mainBranch.TryGetPointAlongBranch(mainBranchPolyline, lastStaElev.X, out Point3d loc2);
                    if (!success2)
                    {
                        Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToFindLocation);
                        return false;
                    }
                    CheckNode(loc2, false, lastStaElev.Y);
                    // The method returns after registering, without checking OmitStructure or
                    // AddPipe.
                    structureCustomData.Add(intermediateStructure.Id, this); // all part nodes are created and added to dictionary

                    return true;
            }

            return false;
        }

        /// <summary>
        /// Places the end node and sets its elevation through TryCalculateStructureEnd, then
        /// measures the cover of the pipe from the connection structure.
        /// </summary>
        private bool TryGetMinMaxCoverStructureEnd(Guid graphId, Branch mainBranch, Polyline mainBranchPolyline, VmPartSelect structureIntermediateSelect, ref Dictionary<Guid, CustomPart> structureCustomData, VmTemplateCustom templateCustom, ObjectId surfObjId, List<Guid> visitedPartIds, 
            ref double minCover, ref double maxCover, VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds,
            List<(Curve3d pipeCurve, Curve3d pipeArea, Polyline connectedLinkPolyline)> pipeCurves, TinSurface tinSurface)
        {
            if (Part is not VmStructure endStructure)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }
            // As in the building pass, the node starts at the branch's last node with elevation 0
            // until the mode sets it.
            CheckNode(mainBranch.StartNode.GetLastBranchNode(new HashSet<Guid>(), mainBranch.Id).Location, true, 0);

            // A null lateral network is passed, so in ExistingStructure mode no structure is
            // skipped for belonging to that network.
            if (!TryCalculateStructureEnd(graphId, null, mainBranch, mainBranchPolyline, ref structureCustomData, endStructure, templateCustom, visitedPartIds, structureIntermediateSelect, surfObjId, conflictParams, mainPipeObjId, visitedConflictObjIds, out CustomPart connectionStructureData))
            {
                return false;
            }

            // Unlike the building pass, an end structure without a connection structure fails
            // here, since there is no pipe run to measure.
            if (connectionStructureData == null)
            {
                return false;
            }

            // AddPipe off removes any existing pipe and still counts as success.
            if (!endStructure.AddPipe)
            {
                DeletePipe();
                return true;
            }

            // Cover is measured from the connection structure to this end node.
            GetMinMaxCoverPipes(graphId, endStructure.PipePartSelect, mainBranchPolyline, connectionStructureData, this, ref minCover, ref maxCover, pipeCurves, tinSurface);
            return true;
        }

        /// <summary>
        /// Resolves the pipe's start and end structures as TryCreateOrUpdatePipe does, then
        /// measures cover instead of building.
        /// </summary>
        private bool TryGetMinMaxCoverPipe(Guid graphId, Branch mainBranch, Polyline mainBranchPolyline, VmPartSelect structureIntermediateSelect, ref Dictionary<Guid, CustomPart> structureCustomData, VmTemplateCustom templateCustom, List<Guid> visitedIds, ObjectId surfObjId, ref double minCover, ref double maxCover, VmConflictParameters conflictParams, ObjectId mainPipeObjId, List<ObjectId> visitedConflictObjIds, List<(Curve3d pipeCurve, Curve3d pipeArea, Polyline connectedLinkPolyline)> pipeCurves, TinSurface tinSurface)
        {
            if (Part is not VmPipe pipe)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessagPartNotFound);
                return false;
            }

            if (pipe.StartStructure == null || pipe.EndStructure == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartOrEndStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                return false;
            }

            // Missing end structures are processed through TryGetMinMaxCoverPart, so they are only
            // placed, not built.
            if (!structureCustomData.TryGetValue(pipe.StartStructure.Id, out var startCustom))
            {
                var structure = templateCustom.Parts.FirstOrDefault(x => x.Id == pipe.StartStructure.Id);
                if (structure == null)
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                    return false;
                }
                var customPart = new CustomPart(structure);

                if (!customPart.TryGetMinMaxCoverPart(graphId, mainBranchPolyline, mainBranch, structureIntermediateSelect, surfObjId, ref structureCustomData, templateCustom, visitedIds, ref minCover, ref maxCover, conflictParams, mainPipeObjId, visitedConflictObjIds, pipeCurves, tinSurface))
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                    return false;
                }

                structureCustomData.TryGetValue(pipe.StartStructure.Id, out startCustom);
            }

            if (!structureCustomData.TryGetValue(pipe.EndStructure.Id, out var endCustom))
            {
                var structure = templateCustom.Parts.FirstOrDefault(x => x.Id == pipe.EndStructure.Id);
                if (structure == null)
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartOrEndStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                    return false;
                }
                var customPart = new CustomPart(structure);

                if (!customPart.TryGetMinMaxCoverPart(graphId, mainBranchPolyline, mainBranch, structureIntermediateSelect, surfObjId, ref structureCustomData, templateCustom, visitedIds, ref minCover, ref maxCover, conflictParams, mainPipeObjId, visitedConflictObjIds, pipeCurves, tinSurface))
                {
                    Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipe, UIStringsAlias.WriteMessageStartStructureNotFound, UIStringsAlias.WriteMessagePartName, Part.Name);
                    return false;
                }

                structureCustomData.TryGetValue(pipe.EndStructure.Id, out endCustom);
            }

            // Null parts and null nodes are both caught by the null-conditional checks.
            if (startCustom?.Node == null || endCustom?.Node == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                return false;
            }

            if (startCustom.Node.Location.IsEqualTo(endCustom.Node.Location))
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageZeroLengthPipeFound);
                return false;
            }

            if (startCustom.Part is not VmStructure vmStart || endCustom.Part is not VmStructure vmEnd)
            {
                return false;
            }

            // The pipe's own selection decides the size used for the cover measurement.
            GetMinMaxCoverPipes(graphId, pipe.PipePartSelect, mainBranchPolyline, startCustom, endCustom, ref minCover, ref maxCover, pipeCurves, tinSurface);
            return true;
        }

        /// <summary>
        /// Builds or refreshes PipeGraph as CreateOrUpdatePipes does, then walks its first branch
        /// at the computed slope to update minCover and maxCover against the TIN surface.
        /// </summary>
        private void GetMinMaxCoverPipes(Guid graphId, VmPartSelect pipePartSelect, Polyline polyline,
            CustomPart customPartStart, CustomPart customPartEnd,
            ref double minCover, ref double maxCover, List<(Curve3d pipeCurve, Curve3d pipeArea, Polyline connectedLinkPolyline)> pipeCurves, TinSurface tinSurface)
        {
            // Same graph handling as CreateOrUpdatePipes, so a later building pass finds PipeGraph
            // already populated.
            if (PipeGraph == null)
            {
                PipeGraph = Branch.GetLinksBetweenLocations(graphId,
                    polyline,
                    customPartStart.Node,
                    customPartEnd.Node);
            }
            else
            {
                var parentalGraph = Branch.GetLinksBetweenLocations(graphId,
                    polyline,
                    customPartStart.Node,
                    customPartEnd.Node);

                PipeGraph.UpdateGraph(parentalGraph);
            }

            if (PipeGraph == null)
            {
                return;
            }

            // A zero-length first branch is reported and skipped, because the slope below divides
            // by it.
            if (PipeGraph.Branches[0].Length == 0)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToCreatePipeForPart, Part?.Name ?? UIStringsAlias.WriteMessagPartNotFound);
                return;
            }
            if (customPartStart.Node == null || customPartEnd.Node == null)
            {
                Utils.WriteMessage(UIStringsAlias.WriteMessageStartOrEndNodeNotFound);
                return;
            }
            PipeGraph.Branches[0].StartNode.PipeCenterlineElevation =
                customPartStart.Node.PipeCenterlineElevation;
            // Example: centerline elevations 99.5 and 99.0 over a length of 25 give a slope ratio
            // of −0.02. Here the ratio is passed unscaled, unlike the percent used by
            // CreateOrUpdatePipes.
            var dist = PipeGraph.Branches[0].Length;
            var slope = (customPartEnd.Node.PipeCenterlineElevation -
                      customPartStart.Node.PipeCenterlineElevation) / dist;
            // Without a part size, wall thickness and inner diameter or height are 0, so cover is
            // measured from the centerline itself.
            double wallThickness;
            double innerDiameterOrHeight;
            // When a size is selected, the wall thickness and the inner diameter or height come
            // from that size's dimensions.
            if (pipePartSelect.PartSize != null)
            {
                (wallThickness, innerDiameterOrHeight) = ServiceConnectionsLinkingService.GetPartSizeDimensions(pipePartSelect.PartSize);
            }
            else
            {
                wallThickness = 0;
                innerDiameterOrHeight = 0;
            }
            // The start elevation is raised by one inner diameter or height, and the width passed is
            // that plus twice the wall thickness. Example: inner diameter 0.20 and wall thickness
            // 0.05 give a start of centerline + 0.20 and a width of 0.30.
            PipeGraph.Branches[0].StartNode.UpdateMinMaxCoverBySlope(new HashSet<Guid>(), PipeGraph.Branches[0].Id, customPartStart.Node.PipeCenterlineElevation + innerDiameterOrHeight, slope, ref minCover, ref maxCover, pipeCurves, innerDiameterOrHeight + wallThickness * 2, tinSurface);
        }

        /// <summary>
        /// Methods to determine if the VmPart matches (as a minimum) the guid of the object
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        public bool IsVmPart(VmPart part)
        {
            // Only the template part id is compared. No other field of the part is checked.
            if (part.Id != PartId) return false;
            // On a match, the given instance replaces Part, so later processing reads its current
            // settings.
            Part = part;
            return true;
        }

        /// <summary>
        /// Erases this part's own structure, then every pipe and end structure reachable through
        /// the links of PipeGraph.
        /// </summary>
        public void Delete()
        {
            // The part's own structure is removed even when there is no pipe graph.
            Node?.DeleteStructure();
            if (PipeGraph == null)
            {
                return;
            }

            // Each link removes its pipe and both end structures. A structure at a node shared by
            // several links is asked for deletion once per link.
            foreach (var node in PipeGraph.Graph)
            {
                foreach (var link in node.Links)
                {
                    link.DeletePipe();
                    link.NodeA.DeleteStructure(); 
                    link.NodeB.DeleteStructure();
                }
            }
        }

        /// <summary>
        /// Converts this runtime part back into a view model, keeping Id and PartId and referring
        /// to the same Part instance.
        /// </summary>
        public VmCustomPart ToVmCustomPart(VmServiceConnectionCustom vmServConnCustom)
        {
            // Fresh collections are used for each conversion, so converted nodes and links are not
            // shared between calls.
            var listVmBranchNodes = new List<VmBranchNode>();
            var dictVmBranchLinks = new Dictionary<Guid, VmBranchLink>();
            // A null Node or null PipeGraph converts to null in the view model.
            return new VmCustomPart(vmServConnCustom)
            {
                Id = Id,
                PartId = PartId,
                Node = Node?.ToVmBranchNode(listVmBranchNodes, dictVmBranchLinks),
                Part = Part,
                PipeGraph = PipeGraph != null ? 
                    MCustomPartGraph.ToVmCustomPartGraph(vmServConnCustom, PipeGraph) : null
            };
        }
    }
}
