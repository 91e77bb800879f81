/*
 * SetDefaults runs the base reset first, then sets a main of length 30 at elevation 100 under a
 * surface at 110, diameters 1, 0.25 wall and 0.5 structure, labels on, and attaches its own
 * SettingsCanvasDisplaySettings, a separate instance from the one on
 * SettingsServiceConnectionSettings.
 */
namespace SCSettings.Templates
{
    /// <summary>
    /// Settings parameters for the graphical canvas
    /// </summary>
    public class SettingsCanvas : SettingsSCBase
    {
        public double MainElevation { get; set; }

        public double Length { get; set; }

        public double SurfaceElevation { get; set; }

        public double MainDiameter { get; set; }

        public double MainWallThickness { get; set; }

        public double StructureDiameter { get; set; }

        public bool ShowLabels { get; set; }

        public SettingsCanvasDisplaySettings DisplaySettings { get; set; }

        public SettingsCanvas() => SetDefaults();

        public override void SetDefaults()
        {
            base.SetDefaults();

            MainElevation = 100;
            Length = 30;
            SurfaceElevation = 110;
            MainDiameter = 1;
            MainWallThickness = 0.25;
            StructureDiameter = 0.5;
            ShowLabels = true;
            DisplaySettings = new SettingsCanvasDisplaySettings();
        }
    } 
}
