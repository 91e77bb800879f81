using System;
using Settings.Enums;
using RaldaTia.Localization;

namespace Settings
{
    /// <summary>
    /// Holds the settings for the adjust pipe elevations command. This tool adjusts pipe
    /// depths based on the surface elevation beneath it. "Adjusting" in this case can 
    /// mean two things - assigning a constant slope based on a 2D slope or set the pipe
    /// to the surface elevation on some combination of the top, middle, or bottom of the
    /// pipe. This is why there are three options as to how the pipe can be aligned.
    /// </summary>
    [Serializable]
    public class SettingsAdjustPipeElevationsToSurface : SettingBaseKeywordAndFilterKey
    {
        #region Public Properties

        public override int OrderId => 604;

        /// <summary>
        /// Starts at the enum default, and ElevationMode starts at Bottom.
        /// </summary>
        public SlopeMode SlopeMode { get; set; }
        /// <summary>
        /// Both UseGlobals flags default to false here, while SettingsAssignPipeSlopeValues
        /// defaults them to true.
        /// </summary>
        public bool AlignModeUseGlobals { get; set; }
        public bool SlopeModeUseGlobals { get; set; }
        public AlignMode ElevationMode { get; set; } = Settings.Enums.AlignMode.Bottom;
        public override string CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_PipeToSurf_Text);
        
        public override bool DisplayOnSettings => true;

        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsAdjustPipeToSurface";

        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsElevationSlopeModes";

        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.AdjustPipesSurface_Hover;

        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.AdjustPipesSurface;
        #endregion

        #region Public Methods

        public SettingsAdjustPipeElevationsToSurface()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }

        #endregion
    }
}
