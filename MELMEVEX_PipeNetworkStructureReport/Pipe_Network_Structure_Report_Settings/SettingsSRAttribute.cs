/*
 * Maps one block attribute, identified by Tag and Prompt, to a property of a pipe or structure.
 * PipeDirection and Index select which connected pipe supplies the value. SetDefaults clears every
 * field and gives Property a fresh instance, so a new attribute never has a null Property.
 */
using System;

namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRAttribute : SettingsSRBase
    {
        public string Tag { get; set; } = string.Empty;
        public string Prompt { get; set; } = string.Empty;
        public SettingsSRObjectProperty Property { get; set; }
        public string Text { get; set; } = string.Empty;
        public string Handle { get; set; } = string.Empty;
        public PipeDirection PipeDirection { get; set; }
        public int Index { get; set; }

        public SettingsSRAttribute() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            Tag = string.Empty;
            Prompt = string.Empty;
            Property = new SettingsSRObjectProperty();
            Text = string.Empty;
            Handle = string.Empty;
            PipeDirection = PipeDirection.None;
            Index = 0;
        }
    }
}
