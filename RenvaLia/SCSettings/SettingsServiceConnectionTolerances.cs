/*
 * IsMetric is static and shared by all instances; SetDefaults reads it, giving 0.3 and 0.03 when
 * true, otherwise 1 and 0.1.
 */
namespace SCSettings
{
    public class SettingsServiceConnectionTolerances : SettingsSCBase
    {
        public static bool IsMetric { get; set; }
        public double MainTolerance { get; set; }

        public double NodeTolerance { get; set; }

        public SettingsServiceConnectionTolerances() => SetDefaults();

        public override void SetDefaults()
        {
            MainTolerance = IsMetric ? 0.3 : 1;
            NodeTolerance = IsMetric ? 0.03 : 0.1;
        }
    }
}
