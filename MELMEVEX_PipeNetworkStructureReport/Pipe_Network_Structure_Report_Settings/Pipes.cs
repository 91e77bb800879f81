/*
 * Pipe drawing settings. SettingsSRPipes groups the polyline style with separate block settings
 * for incoming and outgoing pipes. SettingsSRPolylines holds wall position, scale, thickness and
 * the colour lookup. SettingsSRColorIndex pairs a pipe index with a colour string. Every class
 * fills its defaults from its constructor through SetDefaults, so objects built by XmlSerializer
 * keep these defaults for any element missing from the file.
 */
namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRPipes : SettingsSRBase
    {
        public SettingsSRPolylines Polylines { get; set; } = new SettingsSRPolylines();
        /// <summary>
        /// The in and out block settings are separate instances, so changing one never alters the
        /// other.
        /// </summary>
        public SettingsSRBlocks InDirection { get; set; } = new SettingsSRBlocks();
        public SettingsSRBlocks OutDirection { get; set; } = new SettingsSRBlocks();
        public SettingsSRPipes() : base()
        {
            SetDefaults();
        }
        public override void SetDefaults()
        {
            base.SetDefaults();
        }
    }

    public class SettingsSRPolylines : SettingsSRBase
    {

        public PipeAtWall PipeAtWall { get; set; }
        public double Scale { get; set; }
        public double Thickness { get; set; }
        /// <summary>
        /// Use the Out Pipe as the input point when possible
        /// </summary>
        public bool UseOutPipeAsZero { get; set; }
        /// <summary>
        /// if true use the Pipe Index for closest color match
        /// </summary>
        public bool ApplyPipeColors { get; set; }

        public SettingsSRColorIndex[] PipeColorsIn { get; set; } = System.Array.Empty<SettingsSRColorIndex>();
        public SettingsSRColorIndex[] PipeColorsOut { get; set; } = System.Array.Empty<SettingsSRColorIndex>();
        /// <summary>
        /// SetDefaults does not assign this property or PipePolylineThickness, so they stay 0.0
        /// unless a loaded file supplies them.
        /// </summary>
        public double PipeAtWallScale { get; set; }
        public double PipePolylineThickness { get; set; }

        public SettingsSRPolylines() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            // Defaults: no wall position, scale 1 and thickness 0.5.
            PipeAtWall = PipeAtWall.None;
            Scale = 1;
            Thickness = 0.5;
            UseOutPipeAsZero = false;
            ApplyPipeColors = false;
            // The default incoming colours map pipe indexes 1 to 10 to colour strings with the
            // same number. Pipe 3, for example, gets "3".
            PipeColorsIn = new SettingsSRColorIndex[]
            {
                new SettingsSRColorIndex{PipeIndex = 1, ColorIndex = "1"},
                new SettingsSRColorIndex{PipeIndex = 2, ColorIndex = "2"},
                new SettingsSRColorIndex{PipeIndex = 3, ColorIndex = "3"},
                new SettingsSRColorIndex{PipeIndex = 4, ColorIndex = "4"},
                new SettingsSRColorIndex{PipeIndex = 5, ColorIndex = "5"},
                new SettingsSRColorIndex{PipeIndex = 6, ColorIndex = "6"},
                new SettingsSRColorIndex{PipeIndex = 7, ColorIndex = "7"},
                new SettingsSRColorIndex{PipeIndex = 8, ColorIndex = "8"},
                new SettingsSRColorIndex{PipeIndex = 9, ColorIndex = "9"},
                new SettingsSRColorIndex{PipeIndex = 10, ColorIndex = "10"}
            };

            // The outgoing defaults continue the sequence, mapping indexes 11 to 20 to "11" to
            // "20", so the in and out ranges do not overlap.
            PipeColorsOut = new SettingsSRColorIndex[]
            {
                new SettingsSRColorIndex{PipeIndex = 11, ColorIndex = "11"},
                new SettingsSRColorIndex{PipeIndex = 12, ColorIndex = "12"},
                new SettingsSRColorIndex{PipeIndex = 13, ColorIndex = "13"},
                new SettingsSRColorIndex{PipeIndex = 14, ColorIndex = "14"},
                new SettingsSRColorIndex{PipeIndex = 15, ColorIndex = "15"},
                new SettingsSRColorIndex{PipeIndex = 16, ColorIndex = "16"},
                new SettingsSRColorIndex{PipeIndex = 17, ColorIndex = "17"},
                new SettingsSRColorIndex{PipeIndex = 18, ColorIndex = "18"},
                new SettingsSRColorIndex{PipeIndex = 19, ColorIndex = "19"},
                new SettingsSRColorIndex{PipeIndex = 20, ColorIndex = "20"}
            };
        }
    }

    /// <summary>
    /// One lookup entry. ColorIndex is a string, so it can hold a name such as "ByLayer" as well as
    /// a number.
    /// </summary>
    public class SettingsSRColorIndex : SettingsSRBase
    {
        public int PipeIndex { get; set; }
        public string ColorIndex { get; set; } = string.Empty;

        public SettingsSRColorIndex() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            PipeIndex = 0;
            // An entry built without values matches no pipe (index 0) and uses "ByLayer" as its
            // colour.
            ColorIndex = "ByLayer";
        }
    }
}
