/*
 * Numeric test inputs for a rule set, covering length, depth, elevations, cover limits and
 * conflict offsets, with no defaults of its own.
 */
namespace SCSettings.RuleSets
{
    public class SettingsRuleSetTesting : SettingsSCBase
    {
        public double Length { get; set; }

        public double Depth { get; set; }

        public double SurfaceElevation { get; set; }

        public double MainElevation { get; set; }

        public double MinCover { get; set; }

        public double MaxCover { get; set; }

        public double ConflictAbove { get; set; }

        public double ConflictBelow { get; set; }
    }
}
