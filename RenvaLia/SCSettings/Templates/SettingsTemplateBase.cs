/*
 * SetDefaults clears Name, sets AlignMode to Back and ConnectionAdjustment to 0, and creates fresh
 * SettingConflictParameters; it does not assign Id, TemplateType or StructureIntermediateSelect,
 * so these keep their type defaults unless set elsewhere, as SettingsTemplateCustom does for Id.
 */
using System;

using SCSettings.Enums;

namespace SCSettings.Templates
{
    /// <summary>
    /// Settings parameters for service connection template base properties
    /// </summary>
    public abstract class SettingsTemplateBase : SettingsSCBase
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public ServiceConnectionType TemplateType { get; set; }

        public Settings.Enums.AlignMode AlignMode { get; set; }
        public double ConnectionAdjustment { get; set; }
        public Linking.SettingConflictParameters ConflictParams { get; set; }

        public SettingsPartSelect StructureIntermediateSelect { get; set; }

        public SettingsTemplateBase() => SetDefaults();

        public override void SetDefaults()
        {
            Name = string.Empty;
            AlignMode = Settings.Enums.AlignMode.Back;
            ConnectionAdjustment = 0;
            ConflictParams = new Linking.SettingConflictParameters();
        }
    }
}
