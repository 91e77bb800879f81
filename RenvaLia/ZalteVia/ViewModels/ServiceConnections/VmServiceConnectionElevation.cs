namespace ZalteVia.ViewModels.ServiceConnections
{
    using System.Collections.Generic;
    using System.Linq;

    using ObroTia.Abstractions.AutoCAD.DatabaseServices;

    using SCSettings;

    using ZalteVia.Services;
    using ZalteVia.ViewModels.Settings;
    using ZalteVia.ViewModels.Settings.RuleSets;
    using ZalteVia.ViewModels.Settings.Templates;
    using ZalteVia.ViewModels.Linking;

    /// <summary>
    /// Definition of the <see cref="VmServiceConnectionElevation" />
    /// </summary>
    public class VmServiceConnectionElevation : VmServiceConnectionBase
    {
        /// <summary>
        /// Defines the _elevation
        /// </summary>
        private double _elevation;

        /// <summary>
        /// Gets or sets the Elevation
        /// </summary>
        public double Elevation
        {
            // Elevation for this connection; a real change marks the connection as having unsaved
            // edits.
            get => _elevation;
            set
            {
                // Once HasChanges is true it stays true until an update clears it, even if the
                // value is set back to the original.
                if (!HasChanges)
                {
                    HasChanges = _elevation != value;
                }

                // The flag is computed before SetProperty, because afterwards _elevation already
                // equals value and the comparison would always be false.
                SetProperty(ref _elevation, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VmServiceConnectionElevation" /> class.
        /// </summary>
        /// <param name="serviceConnection">The serviceConnection<see cref="IServiceConnectionService"/></param>
        /// <param name="vmSetting">The vmSetting<see cref="VmServiceConnectionsSetting"/></param>
        /// <param name="vmRuleSet">The vmRuleSet<see cref="VmRuleSet"/></param>
        /// <param name="vmTemplateElev">The vmTemplateElev<see cref="VmTemplateElevation"/></param>
        /// <param name="lateralObjId">The lateralObjId<see cref="IAcadObjectId"/></param>
        /// <param name="surfObjId">The surfObjId<see cref="IAcadObjectId"/></param>
        public VmServiceConnectionElevation(
            IServiceConnectionService serviceConnection,
            VmServiceConnectionsSetting vmSetting,
            VmRuleSet vmRuleSet,
            VmTemplateElevation vmTemplateElev,
            IAcadObjectId lateralObjId,
            IAcadObjectId surfObjId)
            : base(serviceConnection, vmSetting, vmRuleSet, vmTemplateElev, lateralObjId, surfObjId)
        {
            // Setting Elevation here goes through the setter and may raise HasChanges, so the next
            // line resets it so a fresh connection starts clean.
            Elevation = vmTemplateElev.Elevation;
            HasChanges = false;
            // Elevation mode shows the elevation field and hides the slope field.
            ShowSlope = false;
            ShowElevation = true;
        }

        /// <summary>
        /// The GetObjectIdsToHighlight
        /// </summary>
        /// <returns>The <see cref="List{IAcadObjectId}"/></returns>
        public override List<IAcadObjectId> GetObjectIdsToHighlight()
        {
            // Links in different branches can share one curve, so Distinct keeps each object id
            // once in the highlight list.
            return Graph
                .SelectMany(g => g.Links.Select(x => x.CurveObjId))
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The UpdateServiceConnection
        /// </summary>
        public override void UpdateServiceConnection(bool checkForMain)
        {
            // Conflicts is raised by hand after the service call, since the service may replace
            // them without this model raising a change.
            ServiceConnectionService.UpdateServiceConnection(this, checkForMain);
            NotifyPropertyChanged("Conflicts");
            // Cleared only after the update runs, so a failed update leaves the edits marked as
            // pending.
            HasChanges = false;
            WriteUpdateMessage();
        }
    }
}
