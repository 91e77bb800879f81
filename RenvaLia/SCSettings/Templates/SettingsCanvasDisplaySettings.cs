/*
 * Colors and sizes for the canvas, mostly in selected and unselected pairs for pipes, structures,
 * omitted structures, structure pipes and labels. Colors are strings; widths, heights, diameters
 * and multipliers are doubles. The constructor runs SetDefaults, which sets every color to null
 * and every numeric value to 1.
 */
namespace SCSettings.Templates
{
    /// <summary>
    /// Settings parameters for the graphical canvas display
    /// </summary>
    public class SettingsCanvasDisplaySettings : SettingsSCBase
    {
        /// <summary>
        /// XmlSerializer writes no element for a null string, so colors left null stay null after
        /// an export and import.
        /// </summary>
        public string BackgroundColor { get; set; }

        /// <summary>
        /// Label foreground color
        /// </summary>
        public string LabelColor { get; set; }

        public string MainPipeColor { get; set; }

        /// <summary>
        /// Independent of SettingsCanvas.MainDiameter; both default to 1.
        /// </summary>
        public double MainPipeDiameter { get; set; }

        public string PipeUnselectedColor { get; set; }

        public string PipeSelectedColor { get; set; }

        public double PipeLineWidthSelected { get; set; }

        public double PipeLineWidthUnselected { get; set; }

        public string StructureUnselectedColor { get; set; }

        public string StructureSelectedColor { get; set; }

        public double StructureDiameterMultiplierSelected { get; set; }

        public double StructureDiameterMultiplierUnselected { get; set; }

        /// <summary>
        /// The Omit group parallels the structure group above, with its own colors and multipliers.
        /// </summary>
        public string StructureOmitUnselectedColor { get; set; }

        public string StructureOmitSelectedColor { get; set; }

        public double StructureOmitDiameterMultiplierSelected { get; set; }

        public double StructureOmitDiameterMultiplierUnselected { get; set; }

        public string StructurePipeUnselectedColor { get; set; }

        public string StructurePipeSelectedColor { get; set; }

        public double StructurePipeLineWidthSelected { get; set; }

        public double StructurePipeLineWidthUnselected { get; set; }

        /// <summary>
        /// Separate from LabelColor; all three label colors default to null on their own.
        /// </summary>
        public string LabelSelectedColor { get; set; }

        public string LabelUnselectedColor { get; set; }

        public double LabelHeightUnselected { get; set; }

        public double LabelHeightSelected { get; set; }

        public string SurfaceColor { get; set; }

        public double SurfaceWidth { get; set; }

        public string IntersectionSlopeColor { get; set; }

        public double IntersectionWidth { get; set; }

        public SettingsCanvasDisplaySettings() => SetDefaults();

        /// <summary>
        /// Unlike SettingsCanvas.SetDefaults, no base.SetDefaults call is made before these
        /// assignments.
        /// </summary>
        public override void SetDefaults()
        {
            BackgroundColor = null;
            LabelColor = null;
            MainPipeColor = null;
            MainPipeDiameter = 1;
            PipeUnselectedColor = null;
            PipeSelectedColor = null;
            PipeLineWidthSelected = 1;
            PipeLineWidthUnselected = 1;
            StructureUnselectedColor = null;
            StructureSelectedColor = null;
            StructureDiameterMultiplierSelected = 1;
            StructureDiameterMultiplierUnselected = 1;
            StructureOmitUnselectedColor = null;
            StructureOmitSelectedColor = null;
            StructureOmitDiameterMultiplierSelected = 1;
            StructureOmitDiameterMultiplierUnselected = 1;
            StructurePipeUnselectedColor = null;
            StructurePipeSelectedColor = null;
            StructurePipeLineWidthSelected = 1;
            StructurePipeLineWidthUnselected = 1;
            LabelSelectedColor = null;
            LabelUnselectedColor = null;
            LabelHeightUnselected = 1;
            LabelHeightSelected = 1;
            SurfaceColor = null;
            SurfaceWidth = 1;
            IntersectionSlopeColor = null;
            IntersectionWidth = 1;
        }
    }
}
