/*
 * Template with start, end and pipe selections and a single Slope; its SetDefaults adds nothing to
 * the base reset.
 */
using SCSettings.Enums;

namespace SCSettings.Templates
{
    public class SettingsTemplateSlope : SettingsTemplateBase
    {
        public SettingsPartSelect StructureStartSelect { get; set; }

        public SettingsPartSelect StructureEndSelect { get; set; }

        public SettingsPartSelect PipeSelect { get; set; }

        public double Slope { get; set; }

        public SettingsTemplateSlope() => SetDefaults();

        public override void SetDefaults()
        {
            base.SetDefaults();
        }
    }
}
