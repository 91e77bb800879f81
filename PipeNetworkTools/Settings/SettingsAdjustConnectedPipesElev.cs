using System;
using Settings.Enums;
using RaldaTia.Localization;

namespace Settings
{
    /// <summary>
    /// A class for holding the settings for the adjust pipe elevation command.
    /// </summary>
    [Serializable]
    public class SettingsAdjustConnectedPipesElev : SettingsBase
    {
        #region Constructors

        /// <summary>
        /// All settings are reset here. The align mode, slope mode and precision defaults come
        /// from field initializers.
        /// </summary>
        public SettingsAdjustConnectedPipesElev()
        {
            SetDefaults();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Order id for sorting on the tab
        /// </summary>
        public override int OrderId => 502;

        /// <summary>
        /// How the pipes will be aligned.
        /// </summary>
        public AlignMode AlignMode
        {
            get { return _alignMode; }
            set { _alignMode = value; }
        }
        public SlopeMode SlopeMode
        {
            get { return _slopeMode; }
            set { _slopeMode = value; }
        }
        public int Precision
        {
            get { return _precision; }
            set { _precision = value; }
        }

        public bool AlignModeUseGlobals { get; set; }

        public bool SlopeModeUseGlobals { get; set; }

        public override string CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_AdjustPipeElev_Text);

        public override bool DisplayOnSettings => true;

        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsAdjustConnectedPipesElev";

        /// <summary>
        /// Shares its view with the surface-elevation command, so both types need to expose the
        /// properties that view binds to.
        /// </summary>
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsElevationSlopeModes";

        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.AdjustPipeElevations_Hover;

        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.AdjustPipeElevations;
        #endregion

        #region Private Members

        private AlignMode _alignMode = AlignMode.Bottom;
        /// <summary>
        /// Starts as the enum's default value, since no initializer is given.
        /// </summary>
        private SlopeMode _slopeMode;
        /// <summary>
        /// Starts at 1; the setter accepts any value without a range check.
        /// </summary>
        private int _precision = 1;

        #endregion

        #region Public Methods

        public override void SetDefaults()
        {
            Description = null;
            _alignMode = AlignMode.Bottom;
            _slopeMode = default(SlopeMode);
            _precision = 1;
            AlignModeUseGlobals = false;
            SlopeModeUseGlobals = false;
        }

        #endregion
    }
}
