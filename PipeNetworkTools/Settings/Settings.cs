/*
 * Defines one settings class per command, plus shared global and general settings, on base types
 * not defined here; XmlSerializer reads and writes their public read-write properties. Each class
 * returns a fixed OrderId, and most build their CommandName by passing a command caption to
 * GenSettingsFunctions.FormatCommandName. Most constructors call the virtual SetDefaults after the
 * property initializers have run, so SetDefaults decides any value it assigns. On load,
 * XmlSerializer calls the parameterless constructor first and then assigns each element it finds,
 * so stored values replace these defaults and missing elements keep them.
 */
using System;
using System.Xml.Serialization;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using RaldaTia.Localization;

namespace Settings
{
    /// <summary>
    /// Options for the command captioned by Commands.Btn_ProfPipes_Text, built on
    /// SettingsCreateCivilObject; it names the same view, UcSettingsCreateCivilObject, as the
    /// feature-line settings class further down.
    /// </summary>
    [Serializable]
    public class SettingsCreateProfileOfPipes : SettingsCreateCivilObject
    {
        /// <summary>
        /// Runs after the property initializers, so the values SetDefaults writes (ObjectSite ""
        /// and Description null) are the ones a new instance ends with.
        /// </summary>
        public SettingsCreateProfileOfPipes()
        {
            SetDefaults();
        }

        /// <summary>
        /// Get-only, so XmlSerializer does not write it; the OrderId values in this file are all
        /// distinct, and this one sits next to 300 for the feature-line class.
        /// </summary>
        public override Int32 OrderId
        {
            get
            {
                return 301;
            }
        }

        /// <summary>
        /// Starts at Invert here, while the feature-line class starts its ElevationMode at Both.
        /// </summary>
        [XmlElement]
        public Enums.AlignMode ElevationMode { get; set; } = Enums.AlignMode.Invert;

        [XmlElement]
        public String Keyword { get; set; } = Keywords.KeywordPath;

        [XmlElement]
        public String FilterKey { get; set; } = Keywords.KeywordYes;

        /// <summary>
        /// Has no XML attribute, but as a public read-write property it is still written;
        /// SetDefaults clears it back to "".
        /// </summary>
        public String ObjectSite { get; set; } = "";

        /// <summary>
        /// XmlIgnore keeps this out of the XML, so a loaded instance holds only what was set during
        /// construction.
        /// </summary>
        [XmlIgnore]
        public String ObjectName { get; set; } = "";

        public Boolean AlignModeUseGlobals { get; set; }

        /// <summary>
        /// Recomputed through FormatCommandName on every read and, being get-only, never stored in
        /// the XML.
        /// </summary>
        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_ProfPipes_Text);

        public override Boolean DisplayOnSettings => true;

        /// <summary>
        /// The view model and view are named by type-name strings, so renaming those types causes
        /// no compile error here; the strings have to be kept in step by hand.
        /// </summary>
        public override String ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsCreateProfileOfPipes";

        public override String ViewPath => "PipeNetworkTools.UI.Views.UcSettingsCreateCivilObject";

        public override String CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.CreateProfilePipes_Hover;

        public override String CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.CreateProfilePipes;

        /// <summary>
        /// Overrides the base SetDefaults and runs it first, so a call through a
        /// SettingsCreateCivilObject reference resets the layer and style and clears ObjectSite.
        /// </summary>
        public override void SetDefaults()
        {
            // Runs first so that the two assignments after it take precedence over anything the
            // base sets on the same members.
            base.SetDefaults();
            Description = null;
            ObjectSite = "";
        }
    }

    /// <summary>
    /// Options for the crossing-label command; because it derives from SettingsGlobals it also
    /// carries, and serializes, every global abbreviation, mode and prompt option alongside its
    /// own.
    /// </summary>
    [Serializable]
    public class SettingsCrossingPipeLabel : SettingsGlobals
    {
        /// <summary>
        /// SetDefaults is virtual, so the SettingsGlobals constructor already dispatches to this
        /// class's override, which skips the globals' version. The inherited fields therefore keep
        /// their field initializers: SlopeMode and SelectionFiltering stay at their enum zero
        /// values instead of being set to Decimal and Yes, and Description ends null rather than
        /// the global text. This call then runs the override a second time.
        /// </summary>
        public SettingsCrossingPipeLabel()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 800;
            }
        }

        public Boolean CreateDuplicateLabels { get; set; }

        public String LabelStyleName { get; set; } = "Standard";

        public String LabelProfileStyleName { get; set; } = "Standard";

        public String ConflictStyleName { get; set; } = "Conflict";

        public String ProximityStyleName { get; set; } = "Proximity";

        public Boolean LabelPlan { get; set; } = true;

        public Boolean LabelProfile { get; set; }

        /// <summary>
        /// Holds a plain number with no unit or range check here; ProximityCheck starts false while
        /// this starts at 2.0.
        /// </summary>
        public Double ProximityCheckDistance { get; set; } = 2.0;

        public Boolean ProximityCheck { get; set; }

        public Boolean ProximityChangeStyle { get; set; } = true;

        public Boolean ConflictCheck { get; set; } = true;

        public Boolean ConflictChangeStyle { get; set; } = true;

        /// <summary>
        /// Tolerance value stored as given, starting at 0.05; nothing in this class limits it.
        /// </summary>
        public Double EndPointTolerance { get; set; } = 0.05;

        public Boolean AddDimInProfile { get; set; }

        public Boolean AdjustDimForVertScale { get; set; }

        public String SelectionMethod { get; set; } = Keywords.KeywordManual;

        public Boolean AttemptConvertToStyle { get; set; } = true;

        public String ProfileDimStyle { get; set; } = "Standard";

        public String DescriptionSuffix { get; set; }

        public String CountPrefix { get; set; }

        public String CountSuffix { get; set; }

        public String SeparationPrefix { get; set; }

        /// <summary>
        /// Two separate counters, both starting at 1; as read-write properties they are written
        /// with the rest of the settings, so their current values are saved and restored.
        /// </summary>
        public Int32 NextLabelNumber { get; set; } = 1;

        public Int32 NextRenumberLabelNumber { get; set; } = 1;

        public Boolean ChangeConflictTextColor { get; set; } = true;

        /// <summary>
        /// Colors are kept as strings, with ByLayer as the starting value for both the conflict and
        /// the proximity text.
        /// </summary>
        public String ConflictTextColor { get; set; } = "ByLayer";

        public String ProximityTextColor { get; set; } = "ByLayer";

        /// <summary>
        /// Taken from a static member of MessageStrings when the object is built; a value loaded
        /// from XML replaces it.
        /// </summary>
        public String CrossingTitle { get; set; } = MessageStrings.MessageCrossingDefaultLabel;

        public Enums.AlignMode HighPipe { get; set; } = Enums.AlignMode.Both;

        public Enums.AlignMode LowPipe { get; set; } = Enums.AlignMode.Both;

        /// <summary>
        /// The Boolean? options from here on can hold null as well as true or false. Each
        /// initializer gives a concrete value, so null appears only through a later assignment,
        /// including one made during loading.
        /// </summary>
        public Boolean? LabelSurfaceElevation { get; set; } = false;

        public Boolean? IncludeSeparation { get; set; } = true;

        public Boolean? LabelSeparationInFeet { get; set; } = true;

        public Boolean? UsePartSizeName { get; set; } = true;

        public Boolean? UseDescription { get; set; } = false;

        public Boolean? AllCaps { get; set; } = true;

        public Boolean? LabelAlignmentStation { get; set; } = false;

        public Boolean? LabelAlignmentOffset { get; set; } = false;

        public Boolean? LabelAlignmentSide { get; set; } = false;

        public String Keyword { get; set; } = Keywords.KeywordPlan;

        public String UpdateKeyword { get; set; } = Keywords.KeywordAll;

        public String UpdateObject { get; set; } = Keywords.KeywordLabel;

        public Int32 LabelCounter { get; set; } = 1;

        public Boolean? CountCrossings { get; set; } = false;

        public Boolean? AddUncountedCrossings { get; set; } = false;

        public Boolean? ConflictLabel { get; set; } = true;

        public String ConflictText { get; set; } = UIStrings.PipeLabelConflictText;

        /// <summary>
        /// Nullable integer starting at 1, read alongside LabelCounter, which also starts at 1.
        /// </summary>
        public Int32? CounterLeadingZero { get; set; } = 1;

        public Boolean? ShowUnitsHighLowElev { get; set; } = true;

        public Boolean? ShowUnitsSeparation { get; set; } = true;

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_LblXing_Text);

        public override Boolean DisplayOnSettings => true;

        public override String ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsCrossingPipeLabel";

        public override String ViewPath => "PipeNetworkTools.UI.Views.UcSettingsCrossingPipeLabel";

        public override String CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.PipeCrossingLabel_Hover;

        public override String CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.PipeCrossingLabel;

        /// <summary>
        /// Does not call SettingsGlobals.SetDefaults, so a reset clears only Description and leaves
        /// every inherited and local option as it is.
        /// </summary>
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Options for the crossing-table command, also built on SettingsGlobals, so the same virtual
    /// dispatch applies: construction runs only this class's SetDefaults, and the inherited global
    /// fields keep their initializers.
    /// </summary>
    [Serializable]
    public class SettingsCrossingPipeTable : SettingsGlobals
    {
        public SettingsCrossingPipeTable()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 801;
            }
        }


        public String Keyword { get; set; } = Keywords.KeywordAll;

        public String SelectedTableStyleName { get; set; } = "Standard";

        public Boolean ShowNonCrossingLabelsInTable { get; set; } = true;

        /// <summary>
        /// Starts false here, while the crossing-label class starts its AllCaps at true.
        /// </summary>
        public Boolean? AllCaps { get; set; } = false;

        public Enums.AlignMode HigherPipe { get; set; } = Enums.AlignMode.Both;

        public Enums.AlignMode LowerPipe { get; set; } = Enums.AlignMode.Both;

        public Boolean? ShowCounter { get; set; } = false;

        /// <summary>
        /// Has no initializer, so it starts at 0. Together with the indices 1 to 6 further down,
        /// each of the seven optional columns gets its own starting position, with the counter
        /// first and the separation column last.
        /// </summary>
        public Int32 ShowCounterColumnIndex { get; set; }

        public Boolean? ShowAlignment { get; set; } = false;

        public Boolean? ShowOffset { get; set; } = false;

        public Boolean? ShowSurface { get; set; } = false;

        public Boolean? ShowSeparation { get; set; } = false;

        public Boolean? ShowHigherPipe { get; set; } = true;

        public Boolean? ShowLowerPipe { get; set; } = true;

        public Boolean? LabelHigherWallOuterWall { get; set; } = false;

        public Boolean? LabelLowerPipeOuterWall { get; set; } = false;

        /// <summary>
        /// XmlIgnore keeps this out of the XML, so a loaded instance starts with "".
        /// </summary>
        [XmlIgnore]
        public String PipeLabel { get; set; } = "";

        /// <summary>
        /// Named differently from the label class's UsePartSizeName, and XmlSerializer takes
        /// element names from property names, so the two are stored under different element names.
        /// </summary>
        public Boolean? UsePartSizename { get; set; } = true;

        public Boolean? UseDescription { get; set; } = false;
        
        /// <summary>
        /// Table heading and column headers start from static UIStrings members read at
        /// construction; loaded values replace them.
        /// </summary>
        public String TableHeading { get; set; } = UIStrings.LabelTableHeading;

        public String HigherPipeColumnHeader { get; set; } = UIStrings.DataGridColumnHeaderHigherPipe;
        
        public String LowerPipeColumnHeader { get; set; } = UIStrings.DataGridColumnHeaderLowerPipe;
        
        public String ShowCounterColumnHeader { get; set; } = UIStrings.DataGridColumnHeaderCounter;
        
        public String ShowAlignmentColumnHeader { get; set; } = UIStrings.DataGridColumnHeaderAlignment;
        
        public String ShowOffsetColumnHeader { get; set; } = UIStrings.DataGridColumnHeaderOffset;
        
        public String ShowSurfaceColumnHeader { get; set; } = UIStrings.DataGridColumnHeaderSurface;
        
        public String ShowSeparationColumnHeader { get; set; } = UIStrings.DataGridColumnHeaderSeparation;

        public Boolean? ShowSeparationInFeet { get; set; } = false;

        public Boolean? UseCrossingPipeLabelSettings { get; set; } = true;

        /// <summary>
        /// Each override text starts as "N/A" and is stored exactly as entered.
        /// </summary>
        public String OverrideAlignmentInTableText { get; set; } = "N/A";

        public String OverrideAlignmentOffsetInTableText { get; set; } = "N/A";

        public String OverrideSurfaceInTableText { get; set; } = "N/A";

        public String OverrideHigherPipeInTableText { get; set; } = "N/A";

        public String OverrideLowerPipeInTableText { get; set; } = "N/A";

        public String OverrideSeparationInTableText { get; set; } = "N/A";

        /// <summary>
        /// Layer and table style are held by name as plain strings, starting at "0" and "Standard".
        /// </summary>
        public String TableLayer { get; set; } = "0";

        public String TableStyle { get; set; } = "Standard";

        /// <summary>
        /// Column positions are independent integers; nothing in this class checks that they stay
        /// distinct after edits.
        /// </summary>
        public Int32 ShowAlignmentColumnIndex { get; set; } = 1;

        public Int32 ShowOffsetColumnIndex { get; set; } = 2;

        public Int32 ShowSurfaceColumnIndex { get; set; } = 3;

        public Int32 ShowHighPipeColumnIndex { get; set; } = 4;

        public Int32 ShowLowPipeColumnIndex { get; set; } = 5;

        public Int32 ShowSeparationColumnIndex { get; set; } = 6;

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_XingTbl_Text);

        public override Boolean DisplayOnSettings => true;

        public override String ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsCrossingPipeTable";

        public override String ViewPath => "PipeNetworkTools.UI.Views.UcSettingsCrossingPipeTable";

        public override String CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.PipeCrossingTable_Hover;

        public override String CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.PipeCrossingTable;

        /// <summary>
        /// Resets only Description; the column, header and visibility options keep their current
        /// values.
        /// </summary>
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Derives from SettingsBase rather than SettingsGlobals, so SlopeMode and the two UseGlobals
    /// flags here are this class's own members, not inherited ones.
    /// </summary>
    [Serializable]
    public class SettingsDaylightPipeToSurface : SettingsBase
    {
        public SettingsDaylightPipeToSurface() { SetDefaults(); }

        public override Int32 OrderId
        {
            get
            {
                return 606;
            }
        }

        /// <summary>
        /// Starts at Invert, matching the profile settings.
        /// </summary>
        public Enums.AlignMode ElevationMode { get; set; } = Enums.AlignMode.Invert;


        /// <summary>
        /// percentage, decimal or degrees
        /// </summary>
        public Enums.SlopeMode SlopeMode { get; set; }

        public Boolean AlignModeUseGlobals { get; set; }

        public Boolean SlopeModeUseGlobals { get; set; }

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_DaylightPipe_Text);

        public override Boolean DisplayOnSettings => true;

        public override String ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsDaylightPipeToSurface";

        /// <summary>
        /// Shares the view for elevation and slope modes by type-name string.
        /// </summary>
        public override String ViewPath => "PipeNetworkTools.UI.Views.UcSettingsElevationSlopeModes";

        public override String CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.DaylightPipe_Hover;

        public override String CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.DaylightPipe;

        /// <summary>
        /// Resets only Description. SlopeMode has no initializer and is not touched here, so a new
        /// instance holds the enum's zero value, whereas SettingsGlobals sets Decimal in its
        /// SetDefaults.
        /// </summary>
        public override void SetDefaults()
        {
            Description = null;
        }

    }

    /// <summary>
    /// Sets only the order, the command name and Description; every other option and view member
    /// comes from SettingBaseKeywordAndFilterKey.
    /// </summary>
    [Serializable]
    public class SettingsDrawPartsInPView : SettingBaseKeywordAndFilterKey
    {
        public SettingsDrawPartsInPView()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 1100;
            }
        }

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_DrawParts_Text);

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Adds no options of its own; apart from the order and the command name, every option comes
    /// from SettingsBase.
    /// </summary>
    [Serializable]
    public class SettingsExcavationSurfaceFromPipes : SettingsBase
    {
        public SettingsExcavationSurfaceFromPipes()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 1300;
            }
        }

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_ExcavationSurface_Text);

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Same base and same view as the profile settings, with 3D-polyline output options added.
    /// </summary>
    [Serializable]
    public class SettingsFeatureLineFromPipes : SettingsCreateCivilObject
    {
        public SettingsFeatureLineFromPipes()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 300;
            }
        }

        /// <summary>
        /// Starts at Both, unlike the Invert start of the profile and daylight classes.
        /// </summary>
        [XmlElement]
        public Enums.AlignMode ElevationMode { get; set; } = Enums.AlignMode.Both;

        /// <summary>
        /// Starts false; Poly3DLayer starts at "0". SetDefaults resets neither of them.
        /// </summary>
        [XmlElement]
        public Boolean CreateAs3DPoly { get; set; }

        [XmlElement]
        public String Keyword { get; set; } = Keywords.KeywordNetwork;

        [XmlElement]
        public String FilterKey { get; set; } = Keywords.KeywordYes;

        [XmlElement]
        public String Poly3DLayer { get; set; } = "0";

        public String LabelSet { get; set; } = "";

        public Boolean AlignModeUseGlobals { get; set; }

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_FlPipes_Text);

        public override Boolean DisplayOnSettings => true;

        public override String ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsCreateFeatureLineOfPipes";

        public override String ViewPath => "PipeNetworkTools.UI.Views.UcSettingsCreateCivilObject";

        public override String CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.FeatureLineFromPipes_Hover;

        public override String CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.FeatureLineFromPipes;

        /// <summary>
        /// Overrides and runs the base SetDefaults first, as for the profile settings.
        /// </summary>
        public override void SetDefaults()
        {
            // Base call first, so the Description and LabelSet resets after it take precedence.
            base.SetDefaults();
            Description = null;
             // Matches the initializer, so LabelSet is empty both before and after construction
             // unless a loaded value replaces it.
             LabelSet = "";
        }
    }

    /// <summary>
    /// Unlike the other classes here, its constructor does not itself call SetDefaults, so
    /// Description keeps whatever the base construction leaves.
    /// </summary>
    public class SettingsFindReplaceNameDesc : SettingBaseKeywordAndFilterKey
    {
        public SettingsFindReplaceNameDesc() { }

        public override Int32 OrderId
        {
            get
            {
                return 1400;
            }
        }

        /// <summary>
        /// Marked XmlIgnore, so this name is not written to the XML.
        /// </summary>
        [XmlIgnore]
        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_FindReplace_Text);

        /// <summary>
        /// Find and replace text are XmlIgnore, so they last only for the life of the instance; the
        /// four scope flags below are stored, and all start true.
        /// </summary>
        [XmlIgnore]
        public String FindString { get; set; } = "";

        [XmlIgnore]
        public String ReplaceString { get; set; } = "";

        public Boolean FindInName { get; set; } = true;

        public Boolean FindInDesc { get; set; } = true;

        public Boolean FindInPipes { get; set; } = true;

        public Boolean FindInStructures { get; set; } = true;

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Program-wide options with OrderId 2. It overrides no CommandName, so it uses whatever the
    /// base provides.
    /// </summary>
    [Serializable]
    public class SettingsGeneral : SettingBaseKeywordAndFilterKey
    {

        /// <summary>
        /// Starts at 0 and, as a read-write property, is stored and restored with the settings.
        /// </summary>
        public Int32 CurrentTab { get; set; }

        /// <summary>
        /// XmlIgnore keeps this AutoCAD ViewTableRecord out of the XML; it starts null and is not
        /// restored on load.
        /// </summary>
        [XmlIgnore]
        public ViewTableRecord CurrentView { get; set; }

        public Boolean Logger { get; set; }

        public override Int32 OrderId
        {
            get
            {
                return 2;
            }
        }

        public SettingsGeneral()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Each option here is backed by a private field, so SetDefaults can reset it directly. Several
    /// classes in this file derive from this class and so carry these options too.
    /// </summary>
    [Serializable]
    public class SettingsGlobals : SettingsBase
    {
        /// <summary>
        /// The initializers repeat the values SetDefaults writes, so a default must be changed in
        /// both places to stay consistent.
        /// </summary>
        private String _abbrevCrown = "CE: ";

        private String _abbrevCrownWithWall = "CWE: ";

        private String _abbrevCenterline = "CL: ";

        private String _abbrevInvert = "IE: ";

        private String _abbrevInvertWithWall = "IWE: ";

        [XmlElement]
        public Boolean UIDwgInit { get; set; }

        /// <summary>
        /// Precision and LeadingZeros have no initializer and are not reset by SetDefaults, so they
        /// start at 0 and keep any loaded value through a reset.
        /// </summary>
        [XmlElement]
        public Int32 Precision { get; set; }

        [XmlElement]
        public Int32 LeadingZeros { get; set; }

        /// <summary>
        /// Crown abbreviation
        /// </summary>
        [XmlElement]
        public String AbbreviationCrown
        {
            get
            {
                return _abbrevCrown;
            }

            set
            {
                _abbrevCrown = value;
            }
        }

        /// <summary>
        /// Crown abbreviation
        /// </summary>
        [XmlElement]
        public String AbbreviationCrownWithWall
        {
            get
            {
                return _abbrevCrownWithWall;
            }

            set
            {
                _abbrevCrownWithWall = value;
            }
        }

        /// <summary>
        /// Center abbreviation
        /// </summary>
        [XmlElement]
        public String AbbreviationCenterline
        {
            get
            {
                return _abbrevCenterline;
            }

            set
            {
                _abbrevCenterline = value;
            }
        }

        /// <summary>
        /// Invert abbreviation 
        /// </summary>
        [XmlElement]
        public String AbbreviationInvert
        {
            get
            {
                return _abbrevInvert;
            }

            set
            {
                _abbrevInvert = value;
            }
        }

        /// <summary>
        /// Invert abbreviation 
        /// </summary>
        [XmlElement]
        public String AbbreviationInvertWithWall
        {
            get
            {
                return _abbrevInvertWithWall;
            }

            set
            {
                _abbrevInvertWithWall = value;
            }
        }

        [XmlElement]
        public Enums.SelectionMode ElevationSelectionMode
        {
            get
            {
                return _elevationMode;
            }

            set
            {
                _elevationMode = value;
            }
        }

        /// <summary>
        /// Starts at Path, and SetDefaults resets it to Path.
        /// </summary>
        private Enums.SelectionMode _elevationMode = Enums.SelectionMode.Path;
        
        private Enums.SlopeMode _slopeMode;

        /// <summary>
        /// percentage, decimal or degrees
        /// </summary>
        [XmlElement]
        public Enums.SlopeMode SlopeMode
        {
            get
            {
                return _slopeMode;
            }

            set
            {
                _slopeMode = value;
            }
        }

        private Enums.AlignMode _alignMode = Enums.AlignMode.Both;
        
        [XmlElement]
        public Enums.AlignMode AlignPipesMode
        {
            get
            {
                return _alignMode;
            }

            set
            {
                _alignMode = value;
            }
        }


        /// <summary>
        /// Has no initializer; the constructor's SetDefaults call sets it to Yes.
        /// </summary>
        private Enums.YesNo _selectionFiltering;

        /// <summary>
        /// Yes/No
        /// </summary>
        [XmlElement]
        public Enums.YesNo SelectionFiltering
        {
            get
            {
                return _selectionFiltering;
            }

            set
            {
                _selectionFiltering = value;
            }
        }

        private Boolean _promptSelectionFiltering = true;

        /// <summary>
        /// Yes/No
        /// </summary>
        [XmlElement]
        public Boolean PromptForSelectionFiltering
        {
            get
            {
                return _promptSelectionFiltering;
            }

            set
            {
                _promptSelectionFiltering = value;
            }
        }
        
        /// <summary>
        /// Not reset by SetDefaults, so it starts at the enum's zero value and keeps any loaded
        /// value through a reset.
        /// </summary>
        private Enums.PartDescriptionMode _filterPartDescriptionMode;

        [XmlElement]
        public Enums.PartDescriptionMode FilterPartDescriptionMode
        {
            get
            {
                return _filterPartDescriptionMode;
            }

            set
            {
                _filterPartDescriptionMode = value;
            }
        }

        private Boolean _promptSelectionMode = true;

        /// <summary>
        /// Yes/No
        /// </summary>
        [XmlElement]
        public Boolean PromptForSelectionMode
        {
            get
            {
                return _promptSelectionMode;
            }

            set
            {
                _promptSelectionMode = value;
            }
        }

        /// <summary>
        /// Starts at Path like _elevationMode, but unlike that field SetDefaults does not reset it.
        /// </summary>
        private Enums.SelectionMode _selectionMode = Enums.SelectionMode.Path;

        [XmlElement]
        public Enums.SelectionMode PromptSelectionMode
        {
            get
            {
                return _selectionMode;
            }

            set
            {
                _selectionMode = value;
            }
        }

        /// <summary>
        /// None of the three UseGlobals flags is reset by SetDefaults; all start false.
        /// </summary>
        public Boolean AlignModeUseGlobals { get; set; }

        public Boolean SlopeModeUseGlobals { get; set; }

        public Boolean AbbrevUseGlobals { get; set; }

        public override Int32 OrderId
        {
            get
            {
                return 0;
            }
        }

        public override String CommandName => GenSettingsFunctions.FormatCommandName(UIStrings.GlobalSettings);

        /// <summary>
        /// XmlIgnore has no effect on what is stored, since a get-only property is not serialized
        /// anyway.
        /// </summary>
        [XmlIgnore]
        public override Boolean DisplayOnSettings => true;

        public override String ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsGlobal";

        public override String ViewPath => "PipeNetworkTools.UI.Views.UcSettingsGlobal";

        public override String CommandActiveIconPath => PipeNetworkTools.Graphics.Icons.SettingsGlobal_Hover;

        public override String CommandInactiveIconPath => PipeNetworkTools.Graphics.Icons.SettingsGlobal;

        public SettingsGlobals()
        {
            SetDefaults();
        }
        
        /// <summary>
        /// Writes the backing fields directly rather than the properties. It resets only the eleven
        /// fields listed and Description; UIDwgInit, Precision, LeadingZeros,
        /// FilterPartDescriptionMode, PromptSelectionMode and the three UseGlobals flags keep their
        /// current values.
        /// </summary>
        public override void SetDefaults()
        {
            _abbrevCrown = "CE: ";

            _abbrevCrownWithWall = "CWE: ";

            _abbrevCenterline = "CL: ";

            _abbrevInvert = "IE: ";

            _abbrevInvertWithWall = "IWE: ";

            _elevationMode = Enums.SelectionMode.Path;

            _slopeMode = Enums.SlopeMode.Decimal;

            _alignMode = Enums.AlignMode.Both;

            _selectionFiltering = Enums.YesNo.Yes;

            _promptSelectionFiltering = true;

            _promptSelectionMode = true;

            // Set last. Derived classes here that override SetDefaults without calling this one
            // set Description to null instead.
            Description = UIStrings.GlobalSettingsDesc;
        }
    }

    /// <summary>
    /// Keeps its own Keyword and FilterKeyword on SettingsBase, and adds prefix and suffix filters:
    /// each is a text plus an on/off flag, and both flags start off.
    /// </summary>
    [Serializable]
    public class SettingsLabelProfileViewParts : SettingsBase
    {
        public SettingsLabelProfileViewParts() { SetDefaults(); }

        public override Int32 OrderId
        {
            get
            {
                return 1000;
            }
        }

        public String Keyword { get; set; } = Keywords.KeywordNetwork;

        public String FilterKeyword { get; set; } = Keywords.KeywordYes;

        /// <summary>
        /// XmlIgnore keeps this out of the XML, so a loaded instance starts with "".
        /// </summary>
        [XmlIgnore]
        public String Setting { get; set; } = "";

        public String FilterSuffixText { get; set; } = "";

        public Boolean FilterSuffix { get; set; }

        public String FilterPrefixText { get; set; } = "";

        public Boolean FilterPrefix { get; set; }

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_LblProfParts_Text);

        /// <summary>
        /// Get-only auto-property set once at construction, so its value cannot change afterwards
        /// and is not serialized.
        /// </summary>
        public override String CommandIconName { get; } = PipeNetworkTools.Graphics.Commands.LabelProfileViewParts;

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Sets only the order, the command name and Description; every other option comes from
    /// SettingBaseKeywordAndFilterKey.
    /// </summary>
    [Serializable]
    public class SettingsMatchNetworkParts : SettingBaseKeywordAndFilterKey
    {
        public SettingsMatchNetworkParts()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 401;
            }
        }

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_MatchParts_Text);

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    [Serializable]
    public class SettingsMergeNetworks: SettingsBase
    {
        public SettingsMergeNetworks()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 1200;
            }
        }

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_NetworkMerge_Text);

        public String Keyword { get; set; } = Keywords.KeywordNetwork;

        public String FilterKeyword { get; set; } = Keywords.KeywordYes;

        /// <summary>
        /// The default format contains the CounterCode default "&lt;cnt&gt;" as a literal token, so
        /// changing one of them without the other leaves the format without that token.
        /// </summary>
        public String NetworkNameFormat { get; set; } = "Network - (<cnt>)";

        public String CounterCode { get; set; } = "<cnt>";

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    [Serializable]
    public class SettingsModifyPartDescriptions : SettingBaseKeywordAndFilterKey
    {
        public SettingsModifyPartDescriptions()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 404;
            }
        }

        /// <summary>
        /// Starts false while IncludePipe starts true. Both description texts start empty, and
        /// SetDefaults resets none of them.
        /// </summary>
        public Boolean IncludeStructure { get; set; }

        public Boolean IncludePipe { get; set; } = true;

        public String StructureDescription { get; set; } = "";

        public String PipeDescription { get; set; } = "";

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_ModPartDesc_Text);

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    [Serializable]
    public class SettingsModifyPartReference : SettingBaseKeywordAndFilterKey
    {
        public SettingsModifyPartReference()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 405;
            }
        }

        /// <summary>
        /// Starts at Keywords.KeywordAlignment and is stored as a plain string.
        /// </summary>
        public String TypeKeyword { get; set; } = Keywords.KeywordAlignment;

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_ModPartRef_Text);

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    [Serializable]
    public class SettingsModifyPartStylesRulesMats : SettingBaseKeywordAndFilterKey
    {
        public SettingsModifyPartStylesRulesMats()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 406;
            }
        }

        /// <summary>
        /// Starts true while the four Apply flags below start false; SetDefaults resets none of
        /// them.
        /// </summary>
        public Boolean ApplyNetworkPartsList { get; set; } = true;

        public Boolean ApplyManual { get; set; }

        public Boolean ApplyStyle { get; set; }

        public Boolean ApplyRule { get; set; }

        public Boolean ApplyMaterial { get; set; }

        /// <summary>
        /// Overrides the base command name, like the other classes.
        /// </summary>
        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_ModPartStyles_Text);

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    [Serializable]
    public class SettingsModifyPipeHydraulicProperties : SettingBaseKeywordAndFilterKey
    {
        public SettingsModifyPipeHydraulicProperties()
        {
            SetDefaults();
        }

        public override Int32 OrderId
        {
            get
            {
                return 408;
            }
        }

        /// <summary>
        /// Starts at Keywords.KeywordFlowRate; SetDefaults leaves it unchanged, clearing only
        /// Description.
        /// </summary>
        public String TypeKeyword { get; set; } = Keywords.KeywordFlowRate;

        public override String CommandName => GenSettingsFunctions.FormatCommandName(Commands.Btn_ModHyd_Text);

        public override void SetDefaults()
        {
            Description = null;
        }
    }
}
