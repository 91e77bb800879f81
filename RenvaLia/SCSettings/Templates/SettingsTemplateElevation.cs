/*
 * Template with start, end and pipe selections, an elevation and end-condition values. SetDefaults
 * only runs the base reset, so Id, TemplateType and the selections are not assigned and the
 * numeric values start at zero.
 */
using SCSettings.Enums;

namespace SCSettings.Templates
{
    public class SettingsTemplateElevation : SettingsTemplateBase
    {
        public SettingsPartSelect StructureStartSelect { get; set; }

        public SettingsPartSelect StructureEndSelect { get; set; }

        public SettingsPartSelect PipeSelect { get; set; }

        public double Elevation { get; set; }

        public ElevationCalculationMode EndElevationCalculationMode { get; set; }

        public double EndSlope { get; set; }

        public double EndCover { get; set; }

        public double EndElevation { get; set; }

        public SettingsTemplateElevation() => SetDefaults();

        public override void SetDefaults()
        {
            base.SetDefaults();
        }
    }
}
