/*
 * Maps one dynamic block property by Name to an object property, with a direction and index like
 * an attribute mapping. Unlike SettingsSRAttribute, the default ObjectProperty is null, so it must
 * be checked before use. XmlSerializer leaves the element out while it stays null.
 */
using System;

namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRDynamic : SettingsSRBase
    {
        public string Name { get; set; } = string.Empty;
        public SettingsSRObjectProperty ObjectProperty { get; set; }
        public int Index { get; set; }
        public PipeDirection PipeDirection { get; set; }
        public string Text { get; set; } = string.Empty;

        public SettingsSRDynamic() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            Name = string.Empty;
            ObjectProperty = null;
            Index = 0;
            PipeDirection = PipeDirection.None;
            Text = string.Empty;
        }
    }
}
