using System;
using Settings.Enums;
using RaldaTia.Localization;

namespace Settings
{
    /// <summary>
    /// Settings for the "Assign Pipe Slope Values" tool. This tool will let you select
    /// pipes and assign either 2D or 3D slopes from pipe to pipe at each structure.
    /// </summary>
    [Serializable]
    public class SettingsAssignPipeSlopeValues : SettingBaseKeywordAndFilterKey
    {
        /// <summary>
        /// Unlike the surface-adjust settings, the UseGlobals flags here default to true.
        /// </summary>
        public override int OrderId => 603;

        public SlopeMode SlopeMode { get; set; }

        public AlignMode ElevationMode { get; set; } = Settings.Enums.AlignMode.Bottom;

        /// <summary>
        /// Unlike the surface-adjust settings, this defaults to true.
        /// </summary>
        public bool AlignModeUseGlobals { get; set; } = true;

        public bool SlopeModeUseGlobals { get; set; } = true;

        public override string CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_AssignPipeSlope_Text);

        public SettingsAssignPipeSlopeValues()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }
}
