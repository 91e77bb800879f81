using System;
using RaldaTia.Localization;

namespace Settings
{
    /// <summary>
    /// Settings used for the tool that lets you assign structure drops to a pressure
    /// network systems structures.
    /// </summary>
    [Serializable]
    public class SettingsAssignStructureDropValues : SettingBaseKeywordAndFilterKey
    {
        /// <summary>
        /// 601 puts this first among the 600-series structure and pipe tools on the settings tab.
        /// </summary>
        public override int OrderId => 601;
        /// <summary>
        /// The command name comes from localized text, so it changes with the UI language.
        /// </summary>
        public override string CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_StructAssignDrop_Text);

        public SettingsAssignStructureDropValues()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }
}
