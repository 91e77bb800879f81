/*
 * Holds a branch in a storable form: object ids become handle strings, the start node becomes its
 * Guid, and custom parts and conflicts become model objects. One constructor reads a view-model
 * branch and the other reads a linking Branch. ToVmBranch rebuilds the view model, but it does not
 * convert nodes or links itself. The caller must first build every VmBranchNode and VmBranchLink
 * and pass them in as dictionaries keyed by Id.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Models;
using RenvaLia.Extensions;
using RenvaLia.ServiceConnections.Linking;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.ViewModels.ServiceConnections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Branch = RenvaLia.ServiceConnections.Linking.Branch;
using VmBranchLink = ZalteVia.ViewModels.ServiceConnections.VmBranchLink;
using VmBranchNode = ZalteVia.ViewModels.ServiceConnections.VmBranchNode;

namespace RenvaLia.ServiceConnections.Models
{
    public class MBranch
    {
        public MBranch()
        {
        }
        /// <summary>
        /// The template id and name are passed unchanged to every MCustomPart built from the
        /// branch's custom parts.
        /// </summary>
        public MBranch(ZalteVia.ViewModels.Linking.VmBranch vmBranch, System.Guid templateId, string templateName)
        {
            Id = vmBranch.Id;
            Length = vmBranch.Length;
            // UnionWith drops repeated handles, so profile view ids that share a handle are stored
            // once.
            ProfileViewHandles.UnionWith(vmBranch.ProfileViewObjIds.Select(o => o.Handle));
            StartNodeId = vmBranch.StartNode.Id;
            CustomParts = vmBranch.CustomParts.Select(x => new MCustomPart(x, templateId, templateName)).ToList();
            StartCenterlinePipeElevation = vmBranch.StartCenterlinePipeElevation;
        }
        public MBranch(Branch branch, System.Guid templateId, string templateName)
        {
            Id = branch.Id;
            Length = branch.Length;
            ProfileViewHandles.UnionWith(branch.ProfileViewObjIds.Select(o => o.Handle));
            StartNodeId = branch.StartNode.Id;
            CustomParts = branch.CustomParts.Select(x => new MCustomPart(x, templateId, templateName)).ToList();
            StartCenterlinePipeElevation = branch.StartCenterlinePipeElevation;
        }

        public System.Guid Id { get; set; }
        public double Length { get; set; }
        /// <summary>
        /// Initialised here so both constructors can UnionWith into it without creating the set
        /// first.
        /// </summary>
        public HashSet<string> ProfileViewHandles { get; set; } = new HashSet<string>();
        public System.Guid StartNodeId { get; set; }
        public List<MCustomPart> CustomParts { get; set; }
        public double StartCenterlinePipeElevation { get; set; }
        public List<MConflict> Conflicts { get; set; }
        public ZalteVia.ViewModels.Linking.VmBranch ToVmBranch(VmServiceConnectionCustom vmServConnCustom,
            Dictionary<System.Guid, VmBranchNode> vmBranchNodes,
            Dictionary<System.Guid, VmBranchLink> vmBranchLinks)
        {
            var result = new ZalteVia.ViewModels.Linking.VmBranch()
            {
                Id = Id,
                StartNode = vmBranchNodes[StartNodeId],
                Length = Length,
                ProfileViewObjIds = new HashSet<IAcadObjectId>(ProfileViewHandles.Select(h => h.ToObjectId()).Select(x => new ObjectIdAdapter(x))),
                CustomParts = new ObservableCollection<ZalteVia.ViewModels.ServiceConnections.VmCustomPart>(CustomParts.Select(x => x.ToVmCustomPart(vmServConnCustom))),
                StartCenterlinePipeElevation = StartCenterlinePipeElevation,
                Links = new ObservableCollection<VmBranchLink>(
                    vmBranchLinks
                        .Where(x => x.Value.BranchId == Id)
                        .Select(x => x.Value)),
                Conflicts = new ObservableCollection<ZalteVia.ViewModels.Linking.VmConflict>(Conflicts.Select(c => c.ToVmConflict()))
            };
            return result;
        }
    }
}
