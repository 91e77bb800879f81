/*
 * Exposes the main and node tolerances for editing and pushes each change straight into the
 * tolerance service, so the service's test distances follow what the user sets. It can be built
 * from saved tolerance settings or from explicit values, and ToModel captures the current pair for
 * saving.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ZalteVia.Services;

namespace ZalteVia.ViewModels
{
    public class VmServiceConnectionsTolerances : BaseViewModel
    {
        #region Fields
        private double _mainTolerance;
        private double _nodeTolerance;
        #endregion
        #region Properties
        public double MainTolerance
        {
            get { return _mainTolerance; }
            set
            {
                SetProperty(ref _mainTolerance, value);
                // Passes the stored field, so the service receives the same value that the
                // property now returns.
                ServiceConnectionsTolerances.SetTestDistanceMains(_mainTolerance);
            }
        }
        public double NodeTolerance
        {
            get { return _nodeTolerance; }
            set
            {
                SetProperty(ref _nodeTolerance, value);
                // Node tolerance follows the same pattern, updating the service's node test
                // distance on every set.
                ServiceConnectionsTolerances.SetTestDistanceNodes(_nodeTolerance);
            }
        }
        public IServiceConnectionsTolerances ServiceConnectionsTolerances { get; set; }
        #endregion
        public VmServiceConnectionsTolerances(IServiceConnectionsTolerances serviceConnectionsTolerances, SCSettings.SettingsServiceConnectionTolerances mTolerances) : base(Icons.Name)
        {
            // Assigned before the tolerances, because their setters call into this service.
            ServiceConnectionsTolerances = serviceConnectionsTolerances;
            MainTolerance = mTolerances.MainTolerance;
            NodeTolerance = mTolerances.NodeTolerance;
        }
        public VmServiceConnectionsTolerances(IServiceConnectionsTolerances serviceConnectionsTolerances, bool isMetric, double mainTolerance, double nodeTolerance) : base(Icons.Name)
        {
            ServiceConnectionsTolerances = serviceConnectionsTolerances;
            MainTolerance = mainTolerance;
            NodeTolerance = nodeTolerance;
        }

        public override SCSettings.SettingsSCBase ToModel()
        {
            return new SCSettings.SettingsServiceConnectionTolerances
            {
                MainTolerance = MainTolerance,
                NodeTolerance = NodeTolerance
            };
        }
    }
}
