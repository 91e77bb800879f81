/*
 * Stores one node of the branch graph, either a structure or a vertex, with its location,
 * structure handle and elevations. Its links are kept only as a list of link Guids. Each
 * constructor also serializes the node's links into a dictionary shared by all nodes, so a link
 * touching two nodes is written once. ToVmBranchNode rebuilds the node and, through
 * MBranchLink.ToVmBranchLink, every node and link reachable from it. CustomPartNodeToVmBranchNode
 * builds a single node with no links.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions;
using ZalteVia.Preview;
using ZalteVia.ViewModels.Linking;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VmBranchLink = ZalteVia.ViewModels.ServiceConnections.VmBranchLink;
using VmBranchNode = ZalteVia.ViewModels.ServiceConnections.VmBranchNode;

namespace RenvaLia.ServiceConnections.Models
{
    public class MBranchNode
    {
        public System.Guid Id { get; set; }
        public MPoint3d Location { get; set; }
        public string StructureHandle { get; set; }
        public string StructureName { get; set; }
        public double SurfaceElevation { get; set; }
        public double StructureElevationDrop { get; set; }
        public double PipeCenterlineElevation { get; set; }
        public bool IsVertex { get; set; }
        public List<System.Guid> LinkIds { get; set; }
        public bool HasBeenAdjustedForMainNode { get; set; }
        public MPoint3d OriginalSourceLocation { get; set; }

        public MBranchNode()
        {
            LinkIds = new List<System.Guid>();
        }
        /// <summary>
        /// mBranchLinksProcessed is shared by every node serialized in one pass, and it ends up
        /// holding each distinct link once.
        /// </summary>
        public MBranchNode(VmBranchNode vmBranchNode, Dictionary<System.Guid, MBranchLink> mBranchLinksProcessed)
        {
            Id = vmBranchNode.Id;
            Location = new MPoint3d(vmBranchNode.Location);
            StructureHandle = vmBranchNode.StructureObjId.Handle;
            StructureName = vmBranchNode.StructureName;
            SurfaceElevation = vmBranchNode.SurfaceElevation;
            StructureElevationDrop = vmBranchNode.StructureElevationDrop;
            PipeCenterlineElevation = vmBranchNode.PipeCenterlineElevation;
            IsVertex = vmBranchNode.IsVertex;
            LinkIds = vmBranchNode.Links.Select(l => l.Id).ToList();
            foreach (var link in vmBranchNode.Links)
            {
                // A link joins two nodes, so the second node to reach it finds it already added.
                // Without this check, Add would throw on the duplicate key.
                if (mBranchLinksProcessed.ContainsKey(link.Id))
                    continue;//already added
                mBranchLinksProcessed.Add(link.Id, new MBranchLink(link));
            }
        }
        public MBranchNode(RenvaLia.ServiceConnections.Linking.BranchNode branchNode, Dictionary<System.Guid, MBranchLink> mBranchLinksProcessed)
        {
            Id = branchNode.Id;
            Location = new MPoint3d(branchNode.Location);
            StructureHandle = branchNode.StructureObjId.Handle.ToString();
            StructureName = branchNode.StructureName;
            SurfaceElevation = branchNode.SurfaceElevation;
            StructureElevationDrop = branchNode.StructureElevationDrop;
            PipeCenterlineElevation = branchNode.PipeCenterlineElevation;
            IsVertex = branchNode.IsVertex;
            LinkIds = branchNode.Links.Select(l => l.Id).ToList();
            foreach (var link in branchNode.Links)
            {
                if (mBranchLinksProcessed.ContainsKey(link.Id)) 
                    continue;//already added
                mBranchLinksProcessed.Add(link.Id, new MBranchLink(link));
            }
        }


        public VmBranchNode ToVmBranchNode(List<MBranchNode> mBranchNodes,
            List<MBranchLink> mBranchLinks,
            Dictionary<System.Guid, VmBranchNode> processedVmBranchNodes,
            Dictionary<System.Guid, VmBranchLink> processedVmBranchLinks
            )
        {
            // A cached node is returned as is. Every call for the same Id within one rebuild
            // therefore yields the same instance, and cycles in the graph end here.
            if(processedVmBranchNodes.TryGetValue(this.Id,out var branchNode))
            {
                return branchNode;
            }
            var result = new VmBranchNode()
            {
                Id = Id,
                Location = new VmPoint3d(Location.X, Location.Y, Location.Z),
                StructureObjId = new ObjectIdAdapter(StructureHandle.ToObjectId()),
                StructureName = StructureName,
                SurfaceElevation = SurfaceElevation,
                StructureElevationDrop = StructureElevationDrop,
                PipeCenterlineElevation = PipeCenterlineElevation,
                IsVertex = IsVertex
            };
            // The node is added before its links are walked, so a link's ToVmBranchLink that
            // reaches back to this node finds it here.
            processedVmBranchNodes.Add(Id, result);
            // Example: nodes N1 and N2 are joined by L1, and the rebuild starts from N1. N1 is
            // cached, then L1 is built and cached, and its NodeA, N1, is found in the cache. N2 is
            // not cached, so it is built, and its LinkIds lead to L1, which is already cached and
            // is added without recursion. N1 then adds L1 to its own Links.
            foreach (var linkId in LinkIds)
            {
                if (!processedVmBranchLinks.TryGetValue(linkId, out var nodeLink))
                {
                    var mBranchLink = mBranchLinks.FirstOrDefault(l => l.Id == linkId);
                    // A link id with no matching MBranchLink is skipped, so the node gets fewer
                    // links rather than failing.
                    if (mBranchLink == null)
                        continue;
                    nodeLink = mBranchLink.ToVmBranchLink(mBranchNodes, mBranchLinks, processedVmBranchNodes, processedVmBranchLinks);
                }
                result.Links.Add(nodeLink);
            }
            return result;
        }

        /// <summary>
        /// Unlike ToVmBranchNode, this method neither reads nor fills the caches. Each call returns
        /// a new node whose Links collection is empty.
        /// </summary>
        public VmBranchNode CustomPartNodeToVmBranchNode()
        {
            var result = new VmBranchNode()
            {
                Id = Id,
                Location = new VmPoint3d(Location.X, Location.Y, Location.Z),
                StructureObjId = new ObjectIdAdapter(StructureHandle.ToObjectId()),
                StructureName = StructureName,
                SurfaceElevation = SurfaceElevation,
                StructureElevationDrop = StructureElevationDrop,
                PipeCenterlineElevation = PipeCenterlineElevation,
                IsVertex = IsVertex,
                Links = new ObservableCollection<VmBranchLink>()
            };
            return result;
        }
    }
}
