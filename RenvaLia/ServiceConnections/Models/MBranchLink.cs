/*
 * Stores one edge of the branch graph. Geometry is kept as MPoint2d values, the curve and pipe as
 * handle strings, and the two end nodes only as Guids, so the model holds no object cycles. The
 * constructors copy from a view-model link or a linking BranchLink. ToVmBranchLink and
 * MBranchNode.ToVmBranchNode call each other to rebuild the linked view-model graph. They share
 * two dictionaries of already built nodes and links, so each Guid yields one view-model object and
 * the recursion stops when it meets one.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Models;
using RenvaLia.Extensions;
using RenvaLia.ServiceConnections.Linking;
using ZalteVia.Preview;
using System.Collections.Generic;
using System.Linq;
using VmBranchLink = ZalteVia.ViewModels.ServiceConnections.VmBranchLink;
using VmBranchNode = ZalteVia.ViewModels.ServiceConnections.VmBranchNode;

namespace RenvaLia.ServiceConnections.Models
{
    public class MBranchLink
    {
        public MBranchLink()
        {
        }
        public MBranchLink(VmBranchLink vmBranchLink)
        {         
            Id = vmBranchLink.Id;
            GraphId = vmBranchLink.GraphId;
            BranchId = vmBranchLink.BranchId;
            Length = vmBranchLink.Length;
            // The view-model id is an adapter, so it is turned back into an ObjectId before its
            // Handle is written as a string. The BranchLink constructor reads Handle straight off
            // its id.
            CurveHandle = vmBranchLink.CurveObjId.ToObjectId().Handle.ToString();
            PipeHandle = vmBranchLink.PipeObjId.ToObjectId().Handle.ToString();
            Bulge = vmBranchLink.Bulge;
            MidPoint = new MPoint2d(vmBranchLink.MidPoint);
            LocationA = new MPoint2d(vmBranchLink.LocationA);
            LocationB = new MPoint2d(vmBranchLink.LocationB);
            // Only the Ids are kept. ToVmBranchLink finds the nodes again by these Ids.
            NodeAId = vmBranchLink.NodeA.Id;
            NodeBId = vmBranchLink.NodeB.Id;
            ParamA = vmBranchLink.ParamA;
            ParamB = vmBranchLink.ParamB;
            Conflicts = vmBranchLink.Conflicts.Select(c => new MConflict(c)).ToList();
        }
        public MBranchLink(BranchLink branchLink)
        {
            Id = branchLink.Id;
            GraphId = branchLink.GraphId;
            BranchId = branchLink.BranchId;
            Length = branchLink.Length;
            CurveHandle = branchLink.CurveObjId.Handle.ToString();
            PipeHandle = branchLink.PipeObjId.Handle.ToString();
            Bulge = branchLink.Bulge;
            MidPoint = new MPoint2d(branchLink.MidPoint);
            LocationA = new MPoint2d(branchLink.LocationA);
            LocationB = new MPoint2d(branchLink.LocationB);
            NodeAId = branchLink.NodeA.Id;
            NodeBId = branchLink.NodeB.Id;
            ParamA = branchLink.ParamA;
            ParamB = branchLink.ParamB;
            Conflicts = branchLink.Conflicts.Select(c => new MConflict(c)).ToList();
        }

        public System.Guid Id { get; set; }
        public System.Guid GraphId { get; set; }
        public System.Guid BranchId { get; set; }
        public double Length { get; set; }
        public string CurveHandle { get; set; }
        public string PipeHandle { get; set; }
        public double Bulge { get; set; }
        public MPoint2d MidPoint { get; set; }
        public MPoint2d LocationA { get; set; }
        public MPoint2d LocationB { get; set; }
        public System.Guid NodeAId { get; set; }
        public System.Guid NodeBId { get; set; }
        public double ParamA { get; set; }
        public double ParamB { get; set; }
        public List<MConflict> Conflicts { get; set; }

        /// <summary>
        /// mBranchNodes and mBranchLinks are the full model lists to search. The two dictionaries
        /// are the shared cache of results for one rebuild and are filled as the recursion
        /// proceeds.
        /// </summary>
        public VmBranchLink ToVmBranchLink(
            List<MBranchNode> mBranchNodes,
            List<MBranchLink> mBranchLinks,
            Dictionary<System.Guid, VmBranchNode> processedVmBranchNodes,
            Dictionary<System.Guid, VmBranchLink> processedVmBranchLinks)
        {
            var result = new VmBranchLink()
            {
                Id = Id,
                GraphId = GraphId,
                BranchId = BranchId,
                Length = Length,
                CurveObjId = new ObjectIdAdapter(CurveHandle.ToObjectId()),
                PipeObjId = new ObjectIdAdapter(PipeHandle.ToObjectId()),
                Bulge = Bulge,
                MidPoint = new VmPoint2d(MidPoint.X, MidPoint.Y),
                LocationA = new VmPoint2d(LocationA.X, LocationA.Y),
                LocationB = new VmPoint2d(LocationB.X, LocationB.Y),
                ParamA = ParamA,
                ParamB = ParamB,
                Conflicts = new System.Collections.ObjectModel.ObservableCollection<ZalteVia.ViewModels.Linking.VmConflict>(Conflicts.Select(c => c.ToVmConflict()))
            };
            // The link is registered before its end nodes are resolved. Converting a node walks
            // its LinkIds back to this link, finds it here and reuses it instead of recursing
            // forever. Add throws on a duplicate Id, so this method may only run for a link not
            // yet in the dictionary, which ToVmBranchNode checks before calling.
            processedVmBranchLinks.Add(Id, result);
            //get a and b's ender vertex or structure nodes.
            if (!processedVmBranchNodes.TryGetValue(NodeAId, out var nodeA))
            {
                // A node that is not yet built is found by Id in mBranchNodes and converted. That
                // conversion in turn converts its other links, so NodeAId and NodeBId must both
                // exist in the list.
                nodeA = mBranchNodes.FirstOrDefault(n => n.Id == NodeAId)
                    .ToVmBranchNode(mBranchNodes, mBranchLinks, processedVmBranchNodes, processedVmBranchLinks);
            }
            if (!processedVmBranchNodes.TryGetValue(NodeBId, out var nodeB))
            {
                nodeB = mBranchNodes.FirstOrDefault(n => n.Id == NodeBId)
                    .ToVmBranchNode(mBranchNodes, mBranchLinks, processedVmBranchNodes, processedVmBranchLinks);
            }
            // The nodes are assigned only after both are resolved. While the recursion runs, this
            // link is already cached with NodeA and NodeB still unset.
            result.NodeA = nodeA;
            result.NodeB = nodeB;

            return result;
        }
    }
}
