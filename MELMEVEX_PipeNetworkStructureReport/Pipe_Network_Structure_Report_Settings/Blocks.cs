/*
 * Holds the settings for one block placement: the block definition to insert, its scale and layer,
 * and the attribute and dynamic-property mappings to fill. The constructors run SetDefaults, so a
 * new object, or one that XmlSerializer creates before reading elements, starts from these values.
 */
namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRBlocks : SettingsSRBase
    {
        public SettingsSRBlock Block { get; set; }
        public double Scale { get; set; }
        public string Layer { get; set; } = string.Empty;
        public SettingsSRAttribute[] Attributes { get; set; } = System.Array.Empty<SettingsSRAttribute>();
        public SettingsSRDynamic[] Dynamics { get; set; } = System.Array.Empty<SettingsSRDynamic>();
        public SettingsSRBlocks() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            // Replaces the property-initializer values, so a fresh object has a non-null Block,
            // Scale 1 and layer "0".
            Block = new SettingsSRBlock();
            Scale = 1;
            Layer = "0";
            Attributes = new SettingsSRAttribute[] { };
            Dynamics = new SettingsSRDynamic[] { };
        }
    }

    public class SettingsSRBlock : SettingsSRBase
    {
        public string Name { get; set; } = string.Empty;
        public string Handle { get; set; } = string.Empty;
        public SettingsSRAttribute[] Attributes { get; set; } = System.Array.Empty<SettingsSRAttribute>();
        public SettingsSRDynamic[] Dynamics { get; set; } = System.Array.Empty<SettingsSRDynamic>();

        public SettingsSRBlock() : base()
        {
            SetDefaults();
        }

        /// <summary>
        /// Only calls the base method, so Name, Handle and both arrays keep their initializer
        /// values of empty strings and empty arrays.
        /// </summary>
        public override void SetDefaults()
        {
            base.SetDefaults();
        }
    }
}
