namespace ZalteVia.ViewModels.ServiceConnections
{
    using System.Collections.Generic;
    using System.Linq;

    using ObroTia.Abstractions.AutoCAD.DatabaseServices;

    using ZalteVia.Services;
    using ZalteVia.ViewModels.Settings;
    using ZalteVia.ViewModels.Settings.RuleSets;
    using ZalteVia.ViewModels.Settings.Templates;
    using ZalteVia.ViewModels.Linking;

    using SCSettings;

    /// <summary>
    /// Definition of the <see cref="VmServiceConnectionSlope" />
    /// </summary>
    public class VmServiceConnectionSlope : VmServiceConnectionBase
    {
        /// <summary>
        /// Defines the _slope
        /// </summary>
        private double _slope;

        /// <summary>
        /// Gets or sets the Slope
        /// </summary>
        public double Slope
        {
            // Slope for this connection; a real change marks the connection as having unsaved
            // edits.
            get => _slope;
            set
            {
                // Once HasChanges is true it stays true until an update clears it, even if the
                // value is set back.
                if (!HasChanges)
                {
                    HasChanges = _slope != value;
                }

                // The flag is computed before SetProperty; afterwards _slope equals value and the
                // comparison would always be false.
                SetProperty(ref _slope, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VmServiceConnectionSlope" /> class.
        /// </summary>
        /// <param name="serviceConnection">The serviceConnection<see cref="IServiceConnectionService"/></param>
        /// <param name="vmSetting">The vmSetting<see cref="VmServiceConnectionsSetting"/></param>
        /// <param name="vmRuleSet">The vmRuleSet<see cref="VmRuleSet"/></param>
        /// <param name="vmTemplateSlope">The vmTemplateSlope<see cref="VmTemplateSlope"/></param>
        /// <param name="lateralObjId">The lateralObjId<see cref="IAcadObjectId"/></param>
        /// <param name="surfObjId">The surfObjId<see cref="IAcadObjectId"/></param>
        public VmServiceConnectionSlope(
            IServiceConnectionService serviceConnection,
            VmServiceConnectionsSetting vmSetting,
            VmRuleSet vmRuleSet,
            VmTemplateSlope vmTemplateSlope,
            IAcadObjectId lateralObjId,
            IAcadObjectId surfObjId)
            : base(serviceConnection, vmSetting, vmRuleSet, vmTemplateSlope, lateralObjId, surfObjId)
        {
            // The setter may raise HasChanges here, so the next line resets it so a new connection
            // has no pending edits.
            Slope = vmTemplateSlope.Slope;
            HasChanges = false;
            // Slope mode shows the slope field and hides the elevation field.
            ShowSlope = true;
            ShowElevation = false;
        }

        /// <summary>
        /// The GetObjectIdsToHighlight
        /// </summary>
        /// <returns>The <see cref="List{IAcadObjectId}"/></returns>
        public override List<IAcadObjectId> GetObjectIdsToHighlight()
        {
            // Shared curves across branches are listed once through Distinct.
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
            // Conflicts is raised by hand because the service may change them outside this model's
            // setters.
            ServiceConnectionService.UpdateServiceConnection(this, checkForMain);
            NotifyPropertyChanged("Conflicts");
            // Cleared after the update call, so if it throws the edits stay marked as pending.
            HasChanges = false;
            WriteUpdateMessage();
        }
    }
}
