/*
 * Names a subset by Name and Index. Both are reset to an empty string and 0 by SetDefaults, which
 * the constructor calls.
 */
using System;

namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRSubSet : SettingsSRBase
    {
        public string Name { get; set; } = string.Empty;
        public int Index { get; set; }
        public SettingsSRSubSet() : base()
        {
            SetDefaults();
        }
        public override void SetDefaults()
        {
            base.SetDefaults();
            Name = string.Empty;
            Index = 0;
        }
    }
}
