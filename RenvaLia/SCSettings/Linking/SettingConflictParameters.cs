/*
 * Conflict-check options: a test distance defaulting to 3 and four switches choosing which object
 * kinds are checked, all set to true by the constructor.
 */
namespace SCSettings.Linking
{  
    public class SettingConflictParameters : SettingsSCBase
    {
        public double TestDistance { get; set; }

        public bool UseGravityNetworks { get; set; }

        public bool UsePressureNetworks { get; set; }

        public bool UseFeatureLines { get; set; }

        public bool UsePolyline3d { get; set; }

        public SettingConflictParameters()
        {
            TestDistance = 3;
            UseGravityNetworks = true;
            UsePressureNetworks = true;
            UseFeatureLines = true;
            UsePolyline3d = true;
        }
    }
}
