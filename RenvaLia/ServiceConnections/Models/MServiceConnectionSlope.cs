/*
 * Stores a service connection that carries a slope value and converts it to and from its view
 * model. Building from a view model copies the shared fields in the base constructor and then the
 * slope. ToVmServiceConnection resolves the setting, rule set and template by id from the given
 * settings, then converts the graph, branches, pipe main and conflicts.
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
    /// Model representing a service connection with slope.
    /// </summary>
    public class MServiceConnectionSlope : MServiceConnectionBase
    {
        /// <summary>
        /// The slope value.
        /// </summary>
        public double Slope { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MServiceConnectionSlope() { }

        /// <summary>
        /// Constructor from view model.
        /// </summary>
        /// <param name="vmServiceConnSlope">The view model service connection slope.</param>
        public MServiceConnectionSlope(VmServiceConnectionSlope vmServiceConnSlope) : base(vmServiceConnSlope)
        {
            // The base constructor has already copied the shared fields, so only the slope
            // remains.
            Slope = vmServiceConnSlope.Slope;
        }

        /// <summary>
        /// Converts to view model service connection base.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The view model service connection base.</returns>
        public override VmServiceConnectionBase ToVmServiceConnection(VmServiceConnectionsSettings settings)
        {
            // This is null when no setting has this SettingId, and the null-conditional lookups
            // below then leave the rule set and template null too.
            VmServiceConnectionsSetting vmServConSetting = settings.Settings
                                .Where(x => x.Id == SettingId).FirstOrDefault();

            VmRuleSet vmRuleSet = vmServConSetting?.RuleSets?.RuleSets?
               .Where(x => x.Id == RuleSetId)?.FirstOrDefault();

            // Templates are searched only within the matched setting.
            VmTemplateBase vmTemplate = vmServConSetting?.Templates?
                .Where(x => x.Id == TemplateId)?.FirstOrDefault();

            // The node and link conversions share these two tables across both the Graph and
            // Branches initializers.
            Dictionary<System.Guid, VmBranchNode> processedVmBranchNodes = new Dictionary<System.Guid, VmBranchNode>();
            Dictionary<System.Guid, VmBranchLink> processedVmBranchLinks = new Dictionary<System.Guid, VmBranchLink>();

            // The template is passed through an as cast, so a template of another type, or none at
            // all, reaches the view model as null.
            return new VmServiceConnectionSlope(
                new Services.ServiceConnectionService(),
                vmServConSetting,
                vmRuleSet,
                vmTemplate as VmTemplateSlope,
                new ObjectIdAdapter(LateralNetworkHandle.ToObjectId()),
                new ObjectIdAdapter(SurfaceHandle.ToObjectId()))
            {
                // Graph is initialized before Branches because initializers run in order and the
                // collections enumerate at once, so branch nodes go through the shared tables
                // first. HasChanges false marks the view model as unmodified.
                Id = Id,
                Name = Name,
                MainNodeId = MainNodeId,
                Graph = new System.Collections.ObjectModel.ObservableCollection<VmBranchNode>(BranchNodes.Select(x => x.ToVmBranchNode(BranchNodes, BranchLinks, processedVmBranchNodes, processedVmBranchLinks))),
                Branches = new System.Collections.ObjectModel.ObservableCollection<ZalteVia.ViewModels.Linking.VmBranch>(Branches.Select(x => x.ToVmBranch(null, processedVmBranchNodes, processedVmBranchLinks))),
                PipeMain = PipeMain.ToVmPipeMain(),
                Slope = Slope,
                HasChanges = false,
                Conflicts = new System.Collections.ObjectModel.ObservableCollection<ZalteVia.ViewModels.Linking.VmConflict>(Conflicts.Select(c => c.ToVmConflict())),
                ConflictParams = ConflictParams.ToVmConflictParameters()
            };
        }
    }
}
