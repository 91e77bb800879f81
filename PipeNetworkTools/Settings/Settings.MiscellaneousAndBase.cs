/*
 * Defines the saved option sets for the pipe network commands, one class per command, all built on
 * SettingsBase. Each constructor runs SetDefaults, and property initializers supply the other
 * starting values. When XmlSerializer reads a saved file, it builds the object the same way and
 * then overwrites only the elements and attributes it finds. Members marked XmlIgnore are never
 * written, nor are get-only overrides such as CommandName, OrderId and the view and icon paths, so
 * those values come from code on every load. OrderId drives CompareTo, which sorts settings in
 * ascending order; for example, the startup settings at 1 come ahead of pipe slope at 600.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using RaldaTia.Localization;
using Settings.Enums;

namespace Settings
{
    #region Miscellaneous Settings

    /// <summary>
    /// Options for the network quantity command. The depth choices, precision and label and table
    /// styling are saved, while Surface and StructureRangeList live only in memory.
    /// </summary>
    [Serializable()]
    public class SettingsNetworkQuantityLbl : SettingBaseKeywordAndFilterKey
    {
        public bool ItemizeLengthBelowSurface { get; set; }
        public bool MeasurePipeDepthToOutside { get; set; } = true;
        public PipeLengthType PipeLengthType { get; set; }
        public bool ReportInAllCaps { get; set; }
        public bool QuantifyStructuresByDepth { get; set; }
        /// <summary>
        /// Defaults to 2 and is stored as given, with no range check here.
        /// </summary>
        public int Precision { get; set; } = 2;
        public bool UsePartSizeName { get; set; } = true;
        public AlignMode MeasurePipeDepth { get; set; } = AlignMode.NetworkCenterAlignment;
        /// <summary>
        /// Stored as a string rather than an enum; the default is read from the localized list when
        /// the object is built.
        /// </summary>
        public string MeasureStructureDepth { get; set; } = ListStrings.MeasureStructureToBottom;
        
        /// <summary>
        /// Excluded from XML, so after a load Surface is null until code sets it.
        /// </summary>
        [XmlIgnore]
        public string Surface { get; set; }
        /// <summary>
        /// Also excluded from XML and never created here, so it is null until assigned; callers
        /// must supply a list before adding to it.
        /// </summary>
        [XmlIgnore]
        public List<string> StructureRangeList { get; set; }

        /// <summary>
        /// Layer and style names are plain strings ("0", "Standard"); nothing in this class checks
        /// them.
        /// </summary>
        public string LabelLayer { get; set; } = "0";
        public string LabelStyle { get; set; } = "Standard";
        public string TableLayer { get; set; } = "0";
        public string TableStyle { get; set; } = "Standard";
        public double LabelTextHeight { get; set; } = 0.10;
        public string LabelOutputObject { get; set; } = "mtext";

        /// <summary>
        /// Built from a localized resource on each read; it has no setter, so it is never
        /// serialized.
        /// </summary>
        public override string CommandName => RaldaTia.Localization.Commands.Btn_Quantities_Text.FormatCommandName();
        public override int OrderId => 200;

        /// <summary>
        /// Runs after the SettingsBase constructor has already called this override once, so
        /// SetDefaults executes at least twice per object and must give the same result each time.
        /// </summary>
        public SettingsNetworkQuantityLbl()
        {
            SetDefaults();
        }

        /// <summary>
        /// Clears the "Base Settings" text that the base version would set; initializers, not this
        /// method, provide the other defaults.
        /// </summary>
        public override void SetDefaults()
        {
            Description = null;
        }

    }

    /// <summary>
    /// Excavation breakline settings with no options of their own beyond the inherited UseGlobals
    /// flag; all other members are fixed overrides.
    /// </summary>
    [Serializable()]
    public class SettingsPartExcavationBreaklines : SettingsBase
    {
        /// <summary>
        /// OrderId 38 places it early in CompareTo order, for example ahead of the part selection
        /// helper at 100.
        /// </summary>
        public override int OrderId => 38;

        public override string CommandName => RaldaTia.Localization.Commands.Btn_ExcavationBreaklines_Text.FormatCommandName();

        public SettingsPartExcavationBreaklines()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Declares no options and no CommandName override of its own; only the sort position and the
    /// null description are set here.
    /// </summary>
    [Serializable()]
    public class SettingsPartSelectionHelper : SettingBaseKeywordAndFilterKey
    {
        public override int OrderId => 100;

        public SettingsPartSelectionHelper()
        {
            SetDefaults();
        }
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// OrderId 0 puts it at the head of an ascending sort, and any other setting with OrderId 0
    /// compares equal to it.
    /// </summary>
    [Serializable()]
    public class SettingsPipeDepthReport : SettingsBase
    {
        public override int OrderId => 0;

        /// <summary>
        /// Takes its name from the OldCommands resource group rather than Commands.
        /// </summary>
        public override string CommandName => RaldaTia.Localization.OldCommands.PipeDepthReport.FormatCommandName();

        public SettingsPipeDepthReport()
        {
            SetDefaults();
        }
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Pipe elevation label options, derived from SettingsGlobals, shown on the settings page with
    /// their own view model, view and hover/normal icons.
    /// </summary>
    [Serializable()]
    public class SettingsPipeLabel : SettingsGlobals
    {
        public AlignMode ElevationMode { get; set; } = AlignMode.Centerline;
        public bool LabelSurfaceElevation { get; set; }
        public bool LabelAlignmentStation { get; set; }
        public bool LabelStationOffset { get; set; }
        public bool LabelAlignmentSide { get; set; }
        public bool AllCaps { get; set; } = true;
        public bool UseMLeader { get; set; } = true;

        public override string CommandName => RaldaTia.Localization.Commands.Btn_LblElev_Text.FormatCommandName();

        public override int OrderId => 900;
        public override bool DisplayOnSettings => true;

        /// <summary>
        /// These are type names held as plain strings, so the compiler does not check them when a
        /// view model or view is renamed.
        /// </summary>
        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsPipeLabel";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsPipeLabel";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.LabelPipeElev_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.LabelPipeElev;

        public SettingsPipeLabel()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Slope options whose XmlElement properties are saved as child elements named after each
    /// property. The two UseGlobals flags have no attribute but are still saved, because they are
    /// public read/write properties.
    /// </summary>
    [Serializable()]
    public class SettingsPipeSlopeSingleMultiple : SettingsBase
    {
        [XmlElement]
        public SlopeMode SlopeMode { get; set; }
        [XmlElement]
        public bool UseCatalog { get; set; }
        [XmlElement]
        public AlignMode ElevationMode { get; set; } = AlignMode.NetworkCenterAlignment;
        /// <summary>
        /// Both keyword properties start from the same localized slope keyword.
        /// </summary>
        [XmlElement]
        public string Multi_kWord { get; set; } = RaldaTia.Localization.Keywords.KeywordSlope;
        [XmlElement]
        public string Single_kWord { get; set; } = RaldaTia.Localization.Keywords.KeywordSlope;
        [XmlElement]
        public bool NullJump { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, so XmlSerializer still writes the element
        /// when no catalog is chosen.
        /// </summary>
        [XmlElement]
        public string SlopeCatalogName { get; set; } = "";
        /// <summary>
        /// Defaults to 4.0, stored as a double with no bounds checked here.
        /// </summary>
        [XmlElement]
        public double FlowPerc { get; set; } = 4.0;



        public bool AlignModeUseGlobals { get; set; }
        public bool SlopeModeUseGlobals { get; set; }

        public override int OrderId => 600;
        public override string CommandName => RaldaTia.Localization.Commands.Btn_PipeSlopeMult_Text.FormatCommandName();
        public override bool DisplayOnSettings => true;
        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsPipeSlopeSingleMultiple";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsPipeSlope";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.PipeSlopeMultiple_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.PipeSlopeMultiple;

        public SettingsPipeSlopeSingleMultiple()
        {
            SetDefaults();
        }
        
        /// <summary>
        /// Apart from the ribbon settings, this is the only SetDefaults in this file that leaves a
        /// non-null Description, taken from localized UI strings.
        /// </summary>
        public override void SetDefaults()
        {
            Description = RaldaTia.Localization.UIStrings.SlopeAcrossPipesDescription;
        }
    }

    /// <summary>
    /// Raise/lower pipe options. The service connection and rim-depth settings use the same
    /// elevation/slope view, each through its own view model.
    /// </summary>
    [Serializable()]
    public class SettingsRaiseLowerPipes : SettingBaseKeywordAndFilterKey
    {
        public SlopeMode SlopeMode { get; set; }
        public AlignMode ElevationMode { get; set; } = AlignMode.NetworkCenterAlignment;
        public bool AlignModeUseGlobals { get; set; }
        public bool SlopeModeUseGlobals { get; set; }

        public override int OrderId => 605;
        public override string CommandName => RaldaTia.Localization.Commands.Btn_PipeRaise_Text.FormatCommandName();
        public override bool DisplayOnSettings => true;
        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsRaiseLowerParts";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsElevationSlopeModes";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.RaiseLowerPipes_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.RaiseLowerPipes;

        public SettingsRaiseLowerPipes()
        {
            SetDefaults();
        }
       
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Rename options kept separately for structures and pipes: an include flag, a start number, a
    /// name template, a sample of the numbering style and a step.
    /// </summary>
    [Serializable()]
    public class SettingsRenameParts : SettingBaseKeywordAndFilterKey
    {
        /// <summary>
        /// Backing fields let SetDefaults reset both start numbers directly to 0.
        /// </summary>
        private int _structureRenumberStart;
        private int _pipeRenumberStart;

        public bool IncludeStruct { get; set; } = true;
        public int StructureStartNumber
        {
            get { return _structureRenumberStart; }
            set { _structureRenumberStart = value; }
        }
        /// <summary>
        /// The template holds tokens in &lt;[ ]&gt; brackets; it is stored verbatim and nothing in
        /// this class replaces them.
        /// </summary>
        public string StructureFormat { get; set; } = "Structure  - (<[Next Counter]>) - RefAlign[<[Ref Alignment Name]>]  RefSurf[<[Ref Surface Name]>]";
        /// <summary>
        /// A sample of the numbering style, kept as plain text.
        /// </summary>
        public string StructureNumberFormat { get; set; } = "1, 2, 3...";
        public int StructureIncrement { get; set; } = 1;

        public bool IncludePipe { get; set; } = true;
        public int PipeStartNumber
        {
            get { return _pipeRenumberStart; }
            set { _pipeRenumberStart = value; }
        }
        public string PipeFormat { get; set; } = "Pipe - (<[Next Counter]>) - RefAlign[<[Ref Alignment Name]>] RefSurf[<[Ref Surface Name]>]";
        public string PipeNumberFormat { get; set; } = "1, 2, 3...";
        public int PipeIncrement { get; set; } = 1;

        public override int OrderId => 403;
        /// <summary>
        /// Not saved.
        /// </summary>
        [XmlIgnore]
        public override string CommandName => RaldaTia.Localization.Commands.Btn_RenameParts_Text.FormatCommandName();

        public SettingsRenameParts()
        {
            SetDefaults();
        }
        
        /// <summary>
        /// Resets both start numbers through their fields. XmlSerializer constructs the object
        /// before applying saved values, so a saved start number still takes effect after a load.
        /// </summary>
        public override void SetDefaults()
        {
            _pipeRenumberStart = 0;
            _structureRenumberStart = 0;
            Description = null;
        }
    }

    /// <summary>
    /// Ribbon settings with a set of Recall flags; unlike most classes here, every default is
    /// assigned in SetDefaults rather than in initializers.
    /// </summary>
    public class SettingsRibbon : SettingsStartup
    {
        [XmlElement]
        public bool RecallSwapMatchInsert { get; set; }
        [XmlElement]
        public bool RecallModifyParts { get; set; }
        [XmlElement]
        public bool RecallSlopeAcrossPipes { get; set; }
        [XmlElement]
        public bool RecallSlopePipeStructures { get; set; }
        [XmlElement]
        public bool RecallSlopeStructureSumps { get; set; }
        [XmlElement]
        public bool RecallLabelCrossings { get; set; }
        [XmlElement]
        public bool RecallTableCrossings { get; set; }
        [XmlElement]
        public bool ShowCommandUpdates { get; set; }
        [XmlElement]
        public string RibbonSavedVersion { get; set; }
        [XmlElement]
        public DateTime NewUpdatesFirstSeen { get; set; }

        public SettingsRibbon()
        {
            SetDefaults();
        }

        /// <summary>
        /// Also sets the inherited ShowRibbon; every recall flag and ShowCommandUpdates become
        /// true.
        /// </summary>
        public override void SetDefaults()
        {
            Description = UIStrings.TextBlockRibbonSettingsDescription;
            ShowRibbon = true;
            RecallModifyParts = true;
            RecallSlopeAcrossPipes = true;
            RecallSlopePipeStructures = true;
            RecallSlopeStructureSumps = true;
            RecallSwapMatchInsert = true;
            RecallLabelCrossings = true;
            RecallTableCrossings = true;
            ShowCommandUpdates = true;
            // Version.ToString yields the four dotted parts major.minor.build.revision of the
            // running assembly.
            RibbonSavedVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // DateTime.Today is midnight of the current local day, so the stored time part is
            // always 00:00.
            NewUpdatesFirstSeen = DateTime.Today;
        }
    }

    /// <summary>
    /// Service connection options: the default service slope is 1.0 with UsePipeSlopeDefault on,
    /// and the connection elevation default starts at 0.
    /// </summary>
    [Serializable()]
    public class SettingsServiceConnections : SettingsBase
    {
        public SlopeMode SlopeMode { get; set; }
        public AlignMode ElevationMode { get; set; } = AlignMode.NetworkCenterAlignment;
        public double ServicePipeSlopeDefault { get; set; } = 1.0;
        public bool UsePipeSlopeDefault { get; set; } = true;
        public double ConnectionElevDefault { get; set; }
        public bool AlignModeUseGlobals { get; set; }
        public bool SlopeModeUseGlobals { get; set; }

        public override int OrderId => 700;
        public override string CommandName => RaldaTia.Localization.Commands.Btn_ServSet_Text.FormatCommandName();
        public override bool DisplayOnSettings => true;
        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsServiceConnections";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsElevationSlopeModes";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.SetServiceConnections_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.SetServiceConnections;

        public SettingsServiceConnections()
        {
            SetDefaults();
        }
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Service connection table layout: seven columns, each with header text and a column index,
    /// plus seven show flags, three precisions, and layer and style names.
    /// </summary>
    [Serializable()]
    public class SettingsServicesTable : SettingsGlobals
    {
        public AlignMode MainPipeElevationMode { get; set; } = AlignMode.NetworkCenterAlignment;
        public AlignMode ServicePipeElevationMode { get; set; } = AlignMode.NetworkCenterAlignment;
        public bool AllCaps { get; set; }
        public bool ShowMainPipeName { get; set; }
        public string Keyword { get; set; } = RaldaTia.Localization.Keywords.KeywordAll;
        public bool ShowServicePipeName { get; set; }
        public bool ShowServiceElevationAtMain { get; set; }
        public bool ShowMainElevation { get; set; }
        public bool ShowConnectionAdjustment { get; set; }
        public bool ShowServiceActualSlope { get; set; } = true;
        public bool ShowServiceAssignedSlope { get; set; } = true;
        /// <summary>
        /// Headers are filled from localized UI strings when the object is built; after a load, the
        /// stored text replaces them.
        /// </summary>
        public string TableHeading { get; set; } = UIStrings.LabelTableHeading;
        public string ShowServicePipeColumnHeader { get; set; } = UIStrings.PaletteServiceConnectionsDataGridHeaderServicePipeName;
        public string ShowMainPipeColumnHeader { get; set; } = UIStrings.PaletteServiceConnectionsDataGridHeaderMainPipeName;
        public string ShowServicePipeElevationColumnHeader { get; set; } = UIStrings.PaletteServiceConnectionsDataGridHeaderServicePipeElevation;
        public string ShowMainPipeElevationColumnHeader { get; set; } = UIStrings.PaletteServiceConnectionsDataGridHeaderMainPipeElevation;
        public string ShowElevationAdjustmentColumnHeader { get; set; } = UIStrings.PaletteServiceConnectionsDataGridHeaderConnectionPipeAdjustment;
        public string ShowActualServiceSlopeColumnHeader { get; set; } = UIStrings.PaletteServiceConnectionsDataGridHeaderActualServiceSlope;
        public string ShowAssignedServiceSlopeColumnHeader { get; set; } = UIStrings.PaletteServiceConnectionsButtonSetServiceSlope;
        /// <summary>
        /// Each of the three precisions defaults to 2 independently.
        /// </summary>
        public int MainPipeElevationPrecision { get; set; } = 2;
        public int ServicePipeElevationPrecision { get; set; } = 2;
        public int SlopePrecision { get; set; } = 2;
        public string TableLayer { get; set; } = "0";
        public string TableStyle { get; set; } = "Standard";
        /// <summary>
        /// Default indices run 0 to 6 in the order the headers are declared; no check here keeps
        /// them unique or inside that range.
        /// </summary>
        public int ShowMainPipeNameColumnIndex { get; set; }
        public int ShowServicePipeNameColumnIndex { get; set; } = 1;
        public int ShowServicePipeElevationColumnIndex { get; set; } = 2;
        public int ShowMainPipeElevationColumnIndex { get; set; } = 3;
        public int ShowElevationAdjustmentColumnIndex { get; set; } = 4;
        public int ShowServiceActualSlopeColumnIndex { get; set; } = 5;
        public int ShowServiceAssignedSlopeColumnIndex { get; set; } = 6;

        public override int OrderId => 701;
        public override string CommandName => RaldaTia.Localization.Commands.Btn_ServTbl_Text.FormatCommandName();
        public override bool DisplayOnSettings => true;
        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsServicesTable";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsServicesTable";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.ServiceConnectionTable_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.ServiceConnectionTable;

        public SettingsServicesTable()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Rim-depth settings that use the shared elevation/slope view with their own view model.
    /// </summary>
    [Serializable()]
    public class SettingsSetPipeDepthFromRim : SettingBaseKeywordAndFilterKey
    {
        public SlopeMode SlopeMode { get; set; }

        public override int OrderId => 501;
        public override string CommandName => RaldaTia.Localization.Commands.Btn_DepthRim_Text.FormatCommandName();
        public override bool DisplayOnSettings => true;
        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsPipeDepthFromRim";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsElevationSlopeModes";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.PipeDepthFromRim_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.PipeDepthFromRim;
        public AlignMode ElevationMode { get; set; } = AlignMode.NetworkCenterAlignment;
        public bool AlignModeUseGlobals { get; set; }
        public bool SlopeModeUseGlobals { get; set; }

        public SettingsSetPipeDepthFromRim()
        {
            SetDefaults();
        }
        
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Rim elevation options. Mode starts as the localized KeywordAll text, and LastUsedElevation
    /// and AdjustValue are saved doubles that start at 0.
    /// </summary>
    [Serializable()]
    public class SettingsSetRimElevations : SettingBaseKeywordAndFilterKey
    {
        public AlignMode ElevationMode { get; set; } = AlignMode.NetworkCenterAlignment;
        public SlopeMode SlopeMode { get; set; }

        public string Mode { get; set; } = RaldaTia.Localization.Keywords.KeywordAll;
        public bool AlignModeUseGlobals { get; set; }
        public bool SlopeModeUseGlobals { get; set; }
        public double LastUsedElevation { get; set; }
        public double AdjustValue { get; set; }

        public override int OrderId => 500;
        public override string CommandName => RaldaTia.Localization.Commands.Btn_SetRimElev_Text.FormatCommandName();

        public SettingsSetRimElevations()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }
    
    /// <summary>
    /// Sump depth settings with no options of their own; OrderId 503 sorts them after the rim-depth
    /// settings at 501.
    /// </summary>
    [Serializable()]
    public class SettingsSetSumpDepths : SettingBaseKeywordAndFilterKey
    {
        public override int OrderId => 503;
        public override string CommandName => RaldaTia.Localization.Commands.Btn_SetSumpDepth_Text.FormatCommandName();

        public SettingsSetSumpDepths()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }
    
    /// <summary>
    /// Split/merge options. The default NetNameFormat contains the same "&lt;cnt&gt;" text that
    /// CounterCode holds, so the two defaults agree. OrderId 1201 is the largest declared in this
    /// file.
    /// </summary>
    [Serializable()]
    public class SettingsSplitMergeParts : SettingBaseKeywordAndFilterKey
    {
        public override int OrderId => 1201;
        public override string CommandName => RaldaTia.Localization.Commands.Btn_NetworkSplit_Text.FormatCommandName();

        public override bool DisplayOnSettings => true;

        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsSplitMergeNetworks";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsSplitMergeNetworks";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.MergeNetworks_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.MergeNetworks;

        public string NetNameFormat { get; set; } = "Network - (<cnt>)";
        public string CounterCode { get; set; } = "<cnt>";
        public SettingsSplitMergeParts()
        {
            SetDefaults();
        }
        
        public override void SetDefaults()
        {
            Description = null;
        }
    }
    
    /// <summary>
    /// Split-pipe settings with only fixed overrides; OrderId 402 sorts them between
    /// swap-multiple-parts at 400 and rename at 403.
    /// </summary>
    [Serializable()]
    public class SettingsSplitPipeWithStructure : SettingsBase
    {
        /// <summary>
        /// Not saved.
        /// </summary>
        [XmlIgnore]
        public override string CommandName => RaldaTia.Localization.Commands.Btn_SplitPipe_Text.FormatCommandName();
        public override int OrderId => 402;

        public SettingsSplitPipeWithStructure()

        {
            SetDefaults();
        }
        
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Startup settings; OrderId 1 sorts them before every OrderId declared here except the pipe
    /// depth report at 0.
    /// </summary>
    public class SettingsPNTStartup : SettingsStartup
    {
        /// <summary>
        /// The Recall flags default to true through initializers, whereas the ribbon class sets
        /// them in SetDefaults; both routes end at true.
        /// </summary>
        [XmlElement]
        public bool RecallSwapMatchInsert { get; set; } = true;

        [XmlElement]
        public bool RecallModifyParts { get; set; } = true;

        [XmlElement]
        public bool RecallSlopeAcrossPipes { get; set; } = true;

        [XmlElement]
        public bool RecallSlopePipeStructures { get; set; } = true;

        [XmlElement]
        public bool RecallSlopeStructureSumps { get; set; } = true;

        [XmlElement]
        public bool RecallLabelCrossings { get; set; } = true;

        [XmlElement]
        public bool RecallTableCrossings { get; set; } = true;

        [XmlIgnore]
        public override bool DisplayOnSettings => true;
        public override int OrderId => 1;

        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsStartup";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsStartup";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Icons.SettingsRibbon_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Icons.SettingsRibbon;
        public override string CommandName => UIStrings.GlobalStartup.FormatCommandName();
        public SettingsPNTStartup()
        {
            SetDefaults();
        }
        
        public override void SetDefaults()
        {
            Description = null;
            ShowRibbon = true;
            ShowCommandUpdates = true;
            RibbonSavedVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Backdates the first-seen date by 60 days from today's midnight: an object created on
            // day N records day N−60, where the ribbon class records day N.
            NewUpdatesFirstSeen = DateTime.Today - TimeSpan.FromDays(60);
        }
    }

    /// <summary>
    /// Swap-parts options; MaintainDescriptions is a saved bool that defaults to false.
    /// </summary>
    [Serializable()]
    public class SettingsSwapMultipleNetworkParts : SettingBaseKeywordAndFilterKey
    {
        public bool AlignModeUseGlobals { get; set; }
        public AlignMode ElevationMode { get; set; } = AlignMode.NetworkCenterAlignment;
        public bool MaintainDescriptions { get; set; }
        
        [XmlIgnore]
        public override string CommandName => RaldaTia.Localization.Commands.Btn_SwapMultParts_Text.FormatCommandName();
        public override int OrderId => 400;
        public override bool DisplayOnSettings => true;
        public override string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmSettingsSwapMultipleParts";
        public override string ViewPath => "PipeNetworkTools.UI.Views.UcSettingsSwapMultipleParts";
        public override string CommandActiveIconPath => PipeNetworkTools.Graphics.Commands.SwapMultipleParts_Hover;
        public override string CommandInactiveIconPath => PipeNetworkTools.Graphics.Commands.SwapMultipleParts;

        public SettingsSwapMultipleNetworkParts()
        {
            SetDefaults();
        }
        
        public override void SetDefaults()
        {
            Description = null;
        }
    }

    /// <summary>
    /// Coordinate-switch option; StartFrom stores the localized start keyword as text.
    /// </summary>
    [Serializable()]
    public class SettingsSwitchPipeStartEndCoords : SettingBaseKeywordAndFilterKey
    {
        public string StartFrom { get; set; } = RaldaTia.Localization.Keywords.KeywordStart;

        [XmlIgnore]
        public override string CommandName => RaldaTia.Localization.Commands.Btn_SwitchCoord_Text.FormatCommandName();
        public override int OrderId => 407;
        
        public SettingsSwitchPipeStartEndCoords()
        {
            SetDefaults();
        }
        
        public override void SetDefaults()
        {
            Description = null;
        }
    }



    #endregion //Miscellaneous Settings


    #region Base Settings Classes

    /// <summary>
    /// Root of every settings class. It holds a description, an optional UseGlobals flag saved as
    /// an XML attribute, a sort order, and virtual names, view paths and icon paths that subclasses
    /// override.
    /// </summary>
    [Serializable()]
    public class SettingsBase : IComparable<SettingsBase>
    {
        private string _description;
        private bool? _useGlobals;
        private int _orderId;

        /// <summary>
        /// Subclasses override only the getter with a constant, so for them the sort value comes
        /// from the override whatever _orderId holds.
        /// </summary>
        [XmlIgnore]
        public virtual int OrderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }

        /// <summary>
        /// Not saved, so after each load Description is whatever SetDefaults assigned.
        /// </summary>
        [XmlIgnore]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// The UseGlobals XML attribute. On save, null gives a null string, which XmlSerializer
        /// omits, and true gives "True". On load, "true" becomes true and "false" becomes null. For
        /// example, UseGlobals = false is written as "False" and reads back as null, so after a
        /// round trip the flag is only true or null.
        /// </summary>
        [XmlAttribute("UseGlobals")]
        public string UseGlobalsAsString
        {
            get
            {
                if (_useGlobals == null)
                {
                    return null;
                }
                return _useGlobals.ToString();
            }
            set
            {
                // A null value leaves the current flag unchanged.
                if (value != null)
                {
                    // bool.Parse accepts "true" or "false" in any case with surrounding
                    // whitespace; any other text throws FormatException, which aborts the load.
                    if (bool.Parse(value) == false)
                    {
                        _useGlobals = null;
                    }
                    else
                    {
                        _useGlobals = true;
                    }
                }
            }
        }

        /// <summary>
        /// Direct access to the three-state flag; unlike the string form, this setter stores false
        /// as given.
        /// </summary>
        [XmlIgnore]
        public bool? UseGlobals
        {
            get { return _useGlobals; }
            set { _useGlobals = value; }
        }

        /// <summary>
        /// Fallback text for any class that does not override CommandName.
        /// </summary>
        [XmlIgnore]
        public virtual string CommandName => "Base Settings - Change this in the Command Settings";
        [XmlIgnore]
        public virtual bool DisplayOnSettings => false;

        [XmlIgnore]
        public virtual string ViewModelPath => "PipeNetworkTools.UI.ViewModels.VmCompBase";

        [XmlIgnore]
        public virtual string ViewPath => "PipeNetworkTools.UI.Views.UcCompElevationMode";
        /// <summary>
        /// All three icon members default to the same application logo resource path.
        /// </summary>
        [XmlIgnore]
        public virtual string CommandIconName { get; } = "Resources/AppLogo_256x256.png";
        [XmlIgnore]
        public virtual string CommandActiveIconPath { get; } = "Resources/AppLogo_256x256.png";
        [XmlIgnore]
        public virtual string CommandInactiveIconPath { get; } = "Resources/AppLogo_256x256.png";

        /// <summary>
        /// Calls the virtual SetDefaults, which dispatches to the most derived override before
        /// derived constructor bodies run. Derived property initializers have already run at that
        /// point. Subclass constructors call SetDefaults again.
        /// </summary>
        public SettingsBase()
        {
            SetDefaults();
        }

        public virtual void SetDefaults()
        {
            _description = "Base Settings";
        }

        /// <summary>
        /// Orders by OrderId ascending. A null other returns 1, so nulls sort first. For example,
        /// 600 against 605 gives -1, putting pipe slope ahead of raise/lower pipes. Equal OrderIds
        /// return 0, and no other member breaks the tie.
        /// </summary>
        public int CompareTo(SettingsBase other)
        {
            if (other == null) return 1;

            return this.OrderId.CompareTo(other.OrderId);
        }
    }

    #endregion //Base Settings Classes
}
