/*
 * Edits conflict-check settings: a test distance and four switches that choose which object kinds
 * are tested. Starting values come from a freshly made settings object, a given one or another
 * view model. ToModel writes the current values into a new SettingConflictParameters.
 */
using PipeNetworkTools.Graphics;

using SCSettings;
using SCSettings.Linking;

using ObroTia.Alias;

namespace ZalteVia.ViewModels
{
    public class VmConflictParameters : BaseViewModel
    {
        private double _testDistance;
        private bool _useGravityNetworks;
        private bool _usePressureNetworks;
        private bool _useFeatureLines;
        private bool _usePolyline3d;

        public double TestDistance
        {
            get => _testDistance;
            set => SetProperty(ref _testDistance, value);
        }

        public bool UseGravityNetworks
        {
            get => _useGravityNetworks;
            set => SetProperty(ref _useGravityNetworks, value);
        }

        public bool UsePressureNetworks
        {
            get => _usePressureNetworks;
            set => SetProperty(ref _usePressureNetworks, value);
        }

        public bool UseFeatureLines
        {
            get => _useFeatureLines;
            set => SetProperty(ref _useFeatureLines, value);
        }

        public bool UsePolyline3d
        {
            get => _usePolyline3d;
            set => SetProperty(ref _usePolyline3d, value);
        }

        /// <summary>
        /// Static because it is passed to the base constructor, where instance members cannot yet
        /// be used.
        /// </summary>
        public static string _imageSource => Icons.ErrorComment;

        public VmConflictParameters() : base(_imageSource)
        {
            // A freshly constructed settings object supplies the starting values, so the defaults
            // are defined by SettingConflictParameters and not here.
            var model = new SettingConflictParameters();

            this.TestDistance       = model.TestDistance;

            this.UseGravityNetworks = model.UseGravityNetworks;
            
            this.UsePressureNetworks = model.UsePressureNetworks;

            this.UseFeatureLines = model.UseFeatureLines;
            
            this.UsePolyline3d = model.UsePolyline3d;
        }

        public VmConflictParameters(SettingConflictParameters model) : base(_imageSource)
        {
            // With a null model every property stays at 0 or false, not at the defaults the
            // parameterless constructor would load.
            if (model == null) return;
            
            this.TestDistance       = model.TestDistance;

            this.UseGravityNetworks = model.UseGravityNetworks;

            this.UsePressureNetworks = model.UsePressureNetworks;

            this.UseFeatureLines = model.UseFeatureLines;

            this.UsePolyline3d = model.UsePolyline3d;
        }

        /// <summary>
        /// Copies the five values one by one into a new instance with its own storage and
        /// listeners, so later edits to either one do not affect the other.
        /// </summary>
        public VmConflictParameters(VmConflictParameters copy) : base(_imageSource)
        {
            this.TestDistance = copy.TestDistance;

            this.UseGravityNetworks = copy.UseGravityNetworks;

            this.UsePressureNetworks = copy.UsePressureNetworks;

            this.UseFeatureLines = copy.UseFeatureLines;

            this.UsePolyline3d = copy.UsePolyline3d;
        }

        public override SettingsSCBase ToModel()
        {
            // A new settings object is built on each call, so later edits to this view model do
            // not change a model that was already returned.
            return new SettingConflictParameters
            {
                TestDistance = this.TestDistance,

                UseGravityNetworks = this.UseGravityNetworks,

                UsePressureNetworks = this.UsePressureNetworks,

                UseFeatureLines = this.UseFeatureLines,

                UsePolyline3d = this.UsePolyline3d
            };
        }
    }
}
