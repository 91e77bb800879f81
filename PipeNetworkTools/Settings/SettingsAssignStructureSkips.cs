using System;
using RaldaTia.Localization;

namespace Settings
{
    /// <summary>
    /// Settings used for the tool that lets you assign structure skips.
    /// </summary>
    [Serializable]
    public class SettingsAssignStructureSkips : SettingBaseKeywordAndFilterKey
    {
        /// <summary>
        /// 602 orders this between the drop (601) and slope (603) tools.
        /// </summary>
        public override int OrderId => 602;
        /// <summary>
        /// The command name comes from localized text, so it changes with the UI language.
        /// </summary>
        public override string CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_StructureAssignSkip_Text);

        public SettingsAssignStructureSkips()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }
}
