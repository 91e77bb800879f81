/*
 * Settings for laying out structures on a report sheet: how many per report, where each one sits,
 * padding, layout-tab options and the report offsets and direction. SetDefaults sets only the
 * count, the locations and a fresh layout tab. The paddings, offsets, NumberPerDirection,
 * CreateLayouts and both strings keep their zero, false or empty initial values.
 */
namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRPlacements : SettingsSRBase
    {
        public int NumberOfStructuresPerReport { get; set; }
        public SettingsSRStructureLocation[] StructureLocations { get; set; } = System.Array.Empty<SettingsSRStructureLocation>();
        public bool CreateLayouts { get; set; }
        public double PaddingTop { get; set; }
        public double PaddingBottom { get; set; }
        public double PaddingLeft { get; set; }
        public double PaddingRight { get; set; }
        public SettingsSRLayoutTab LayoutTab { get; set; }
        public int NumberPerDirection { get; set; }
        // horizontal or Vertical
        public string ReportDirection { get; set; } = string.Empty;
        public double ReportXOffset { get; set; }
        public double ReportYOffset { get; set; }
        public string DirectionString { get; set; } = string.Empty;
        public SettingsSRPlacements() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            

            // The default count of 5 matches the five default locations. Keep the two in step when
            // changing either.
            NumberOfStructuresPerReport = 5;
            // Defaults form two columns at X 7.450 and 3.250 with rows 2.70 apart (0.93, 3.63,
            // 6.33). Orders 0 to 3 fill the first two rows, and order 4 sits alone at X 3.250 in
            // the third row.
            StructureLocations = new[]
            {
                new SettingsSRStructureLocation(0, 7.450, 0.93),
                new SettingsSRStructureLocation(1, 3.250, 0.93),
                new SettingsSRStructureLocation(2, 7.450, 3.63),
                new SettingsSRStructureLocation(3, 3.250, 3.63),
                new SettingsSRStructureLocation(4, 3.250, 6.33),
            };

            LayoutTab = new SettingsSRLayoutTab();
        }
    }
}
