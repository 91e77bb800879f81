/*
 * Structure drawing settings. SettingsSRStructures holds block settings for circular, rectangular
 * and end structures. SettingsSRPrecastBarrels lists barrel sizes for the top, middle and bottom
 * positions, with single chosen top and bottom sizes and a tolerance. SettingsSRBarrel is one
 * barrel height.
 */
namespace Pipe_Network_Structure_Report_Settings
{

    public class SettingsSRPrecastBarrels : SettingsSRBase
    {
        /// <summary>
        /// A single chosen size, separate from the TopBarrelSizes list. BottomBarrelSize likewise
        /// sits beside BottomBarrelSizes.
        /// </summary>
        public SettingsSRBarrel TopBarrelSize { get; set; }
        public SettingsSRBarrel[] TopBarrelSizes { get; set; } = System.Array.Empty<SettingsSRBarrel>();
        public SettingsSRBarrel[] MiddleBarrelSizes { get; set; } = System.Array.Empty<SettingsSRBarrel>();
        public SettingsSRBarrel[] BottomBarrelSizes { get; set; } = System.Array.Empty<SettingsSRBarrel>();
        public SettingsSRBarrel BottomBarrelSize { get; set; }
        public double Tolerance { get; set; }

        public SettingsSRPrecastBarrels() : base()
        {
            SetDefaults();
        }

        /// <summary>
        /// Defaults give both single sizes a 1.00 barrel and all three size lists no entries.
        /// Tolerance is not set here, so it stays 0.
        /// </summary>
        public override void SetDefaults()
        {
            base.SetDefaults();
            TopBarrelSize = new SettingsSRBarrel();
            TopBarrelSizes = System.Array.Empty<SettingsSRBarrel>();
            MiddleBarrelSizes = System.Array.Empty<SettingsSRBarrel>();
            BottomBarrelSizes = System.Array.Empty<SettingsSRBarrel>();
            BottomBarrelSize = new SettingsSRBarrel();
        }
    }

    /// <summary>
    /// A barrel height held twice, in HeightMMorInch and Height. Both default to 1.00, and neither
    /// is converted from the other here.
    /// </summary>
    public class SettingsSRBarrel : SettingsSRBase
    {
        public double HeightMMorInch { get; set; }
        public double Height { get; set; }

        public SettingsSRBarrel() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            HeightMMorInch = 1.00;
            Height = 1.00;
        }
    }

    /// <summary>
    /// Each structure shape gets its own block settings instance, so the three can be configured
    /// independently.
    /// </summary>
    public class SettingsSRStructures : SettingsSRBase
    {
        public SettingsSRBlocks StructureCircular { get; set; } = new SettingsSRBlocks();
        public SettingsSRBlocks StructureRectangular { get; set; } = new SettingsSRBlocks();
        public SettingsSRBlocks StructureEnd { get; set; } = new SettingsSRBlocks();
        public SettingsSRStructures() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
        }
    }
}
