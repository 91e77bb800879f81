/*
 * Stores a service connection that carries an elevation value and rebuilds its view model from
 * stored ids and data. The constructor copies the shared fields through the base constructor and
 * then the elevation. ToVmServiceConnection does the reverse: it looks up the setting, rule set
 * and template by id in the supplied settings, then converts the branch graph, branches, pipe main
 * and conflicts.
 */
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.ServiceConnections.Models
{
    /// <summary>
    /// Model representing a service connection with elevation.
    /// </summary>
    public class MServiceConnectionElevation : MServiceConnectionBase
    {
        /// <summary>
        /// The elevation value.
        /// </summary>
        public double Elevation { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MServiceConnectionElevation() { }

        /// <summary>
        /// Constructor from view model.
        /// </summary>
        /// <param name="vmServiceConnectionElevation">The view model service connection elevation.</param>
        public MServiceConnectionElevation(VmServiceConnectionElevation vmServiceConnectionElevation) : base(vmServiceConnectionElevation)
        {
            // The base constructor has already run at this point, so only the elevation is left to
            // copy.
            Elevation = vmServiceConnectionElevation.Elevation;
        }

        /// <summary>
        /// Converts to view model service connection base.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The view model service connection base.</returns>
        public override VmServiceConnectionBase ToVmServiceConnection(VmServiceConnectionsSettings settings)
        {
            // This is null when no setting matches SettingId, but settings and its Settings list
            // are dereferenced without null checks.
            VmServiceConnectionsSetting vmServConSetting = settings.Settings
                .Where(x => x.Id == SettingId).FirstOrDefault();

            // Rule sets are searched only inside the matched setting, so a missing setting or rule
            // set gives null here instead of throwing.
            VmRuleSet vmRuleSet = vmServConSetting?.RuleSets?.RuleSets?
               .Where(x => x.Id == RuleSetId)?.FirstOrDefault();

            VmTemplateBase vmTemplate = vmServConSetting?.Templates?
                .Where(x => x.Id == TemplateId)?.FirstOrDefault();

            // The same pair of Guid-keyed tables is handed to both the graph conversion and the
            // branch conversion below.
            Dictionary<System.Guid, VmBranchNode> processedVmBranchNodes = new Dictionary<System.Guid, VmBranchNode>();
            Dictionary<System.Guid, VmBranchLink> processedVmBranchLinks = new Dictionary<System.Guid, VmBranchLink>();

            return new VmServiceConnectionElevation(
                new Services.ServiceConnectionService(),
                vmServConSetting,
                vmRuleSet,
                vmTemplate as VmTemplateElevation,
                new ObjectIdAdapter(LateralNetworkHandle.ToObjectId()),
                new ObjectIdAdapter(SurfaceHandle.ToObjectId()))
            {
                // Object initializer members run in written order, and each ObservableCollection
                // enumerates its Select immediately, so every branch node is converted before any
                // branch. HasChanges is set to false so the rebuilt view model starts unmodified.
                Id = Id,
                Name = Name,
                MainNodeId = MainNodeId,
                Graph = new System.Collections.ObjectModel.ObservableCollection<VmBranchNode>(BranchNodes.Select(x => x.ToVmBranchNode(BranchNodes, BranchLinks, processedVmBranchNodes, processedVmBranchLinks))),
                Branches = new System.Collections.ObjectModel.ObservableCollection<ZalteVia.ViewModels.Linking.VmBranch>(Branches.Select(x => x.ToVmBranch(null, processedVmBranchNodes, processedVmBranchLinks))),
                PipeMain = PipeMain.ToVmPipeMain(),
                Elevation = Elevation,
                HasChanges = false,
                Conflicts = new System.Collections.ObjectModel.ObservableCollection<ZalteVia.ViewModels.Linking.VmConflict>(Conflicts.Select(c => c.ToVmConflict())),
                ConflictParams = ConflictParams.ToVmConflictParameters()
            };
        }
    }
}
