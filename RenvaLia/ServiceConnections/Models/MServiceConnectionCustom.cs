/*
 * Represents a custom-type service connection whose construction is handled entirely by the base
 * class, and rebuilds its view model from the stored data. The conversion resolves the setting,
 * rule set and template from the supplied settings by stored id, builds the node graph, and then
 * appends the branches using the same two lookup dictionaries the graph conversion received.
 */
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions;
using RenvaLia.Services;
using ZalteVia.Extensions;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RenvaLia.ServiceConnections.Models
{
    public class MServiceConnectionCustom : MServiceConnectionBase
    {
        public MServiceConnectionCustom() : base() { }

        public MServiceConnectionCustom(VmServiceConnectionCustom serviceConnCustom)
           : base(serviceConnCustom)
        { }
        /// <summary>
        /// Each lookup takes the first match by id; when no setting matches, the rule set and
        /// template are null as well, and a template that is not a VmTemplateCustom also reaches
        /// the constructor as null because of the as cast.
        /// </summary>
        public override VmServiceConnectionBase ToVmServiceConnection(VmServiceConnectionsSettings settings)
        {
            //Setting
            var vmSetting = settings.Settings.Where(x => x.Id == this.SettingId).FirstOrDefault();
            //RuleSet
            VmRuleSet vmRuleSet = vmSetting?.RuleSets?.RuleSets?.Where(x => x.Id == this.RuleSetId)?.FirstOrDefault();
            //Template
            var vmTemplate = vmSetting?.Templates?.Where(x => x.Id == this.TemplateId)?.FirstOrDefault();
            // Both dictionaries start empty and are passed to every ToVmBranchNode call and
            // afterwards to every ToVmBranch call, so branch conversion sees whatever the graph
            // conversion recorded in them.
            var processedVmBranchNodes = new System.Collections.Generic.Dictionary<Guid, VmBranchNode>();
            var processedVmBranchLinks = new System.Collections.Generic.Dictionary<Guid, VmBranchLink>();

            //BranchNodes
            VmServiceConnectionCustom vmServConnCustom = new VmServiceConnectionCustom(new ServiceConnectionService(), vmSetting, vmRuleSet, vmTemplate as VmTemplateCustom,
                new ObjectIdAdapter(this.LateralNetworkHandle.ToObjectId()), new ObjectIdAdapter(this.SurfaceHandle.ToObjectId()))
            {
                // HasChanges is set false so the freshly rebuilt view model starts out unchanged.
                Id = this.Id,
                Name = this.Name,
                MainNodeId = this.MainNodeId,
                Graph = new ObservableCollection<VmBranchNode>(this.BranchNodes.Select(x => x.ToVmBranchNode(this.BranchNodes, this.BranchLinks,
                   processedVmBranchNodes, processedVmBranchLinks))),
                PipeMain = this.PipeMain.ToVmPipeMain(),
                HasChanges = false,
                Conflicts = new ObservableCollection<VmConflict>(this.Conflicts.Select(c => c.ToVmConflict())),
                ConflictParams = this.ConflictParams.ToVmConflictParameters()
            };

            //Branches
            vmServConnCustom.Branches.AddRange(this.Branches.Select(x => x.ToVmBranch(vmServConnCustom, processedVmBranchNodes, processedVmBranchLinks)));

            // Branches are added only after the object initializer completes, because ToVmBranch
            // takes the finished view model instance as an argument.
            return vmServConnCustom;
        }
    }
}
