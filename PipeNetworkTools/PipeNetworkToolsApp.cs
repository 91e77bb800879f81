/*
 * Builds the settings object that the pipe network commands read, choosing between settings saved
 * in the drawing, a versioned XML file, a legacy key/value XML file, or built-in defaults. The
 * constructor prepares the app data and points its AppPath at a DefaultSettings folder beside the
 * install folder. ReadSettings then resolves bare file names against that path. Legacy files are
 * converted key by key by TranslateOldSettings and written back, and a missing file is replaced by
 * CreateNewSettingsCollection. Every result ReadSettings returns passes through
 * VerifySettingsContent, which adds a default for each absent settings type and orders the list by
 * OrderId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Reflection;
using MELMEVEX_AppCoreResources.Logging;
using RaldaTia.Localization;
using FlexLicense;

namespace PipeNetworkTools
{
    using Settings;
    using Settings.Enums;

    /// <summary>
    /// Holds the logger, the app data and the resolved folder paths that the settings methods
    /// share. The constructor has to finish before any settings call, because ReadSettings and
    /// CreateNewSettingsCollection read appData.AppPath and appData.AppName, and appData is only
    /// assigned by BuildFlexAppData. Three places describe the set of settings types and depend on
    /// each other: the Add calls in CreateNewSettingsCollection, the typeof list in
    /// VerifySettingsContent, and the position-based casts in TranslateOldSettings.
    /// </summary>
    public class PipeNetworkToolsApp
    {
        /// <summary>
        /// Created in the constructor from appName, so it is null until the constructor body
        /// reaches that step. The methods here pass their own name as the second argument of each
        /// Log call, which tags the entry with where it came from.
        /// </summary>
        public Logger appLogger;
        public string featVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// Declared as FlexAppData but filled with a PipeNetworkFlexAppData by BuildFlexAppData.
        /// DefaultSettings overwrites its AppPath, which then serves as the folder that bare
        /// settings file names are combined with. Its AppName becomes the Product of every
        /// collection built here.
        /// </summary>
        public FlexAppData appData;
        public bool installErrorAppeared = false;

        /// <summary>
        /// Uses the static AssemblyDirectory, because a field initializer cannot call instance
        /// members. The value is the folder of this assembly's code base, with URI escapes such as
        /// %20 decoded.
        /// </summary>
        public string installationPath = AssemblyDirectory();

        /// <summary>
        /// Only the fallback in CreateNewSettingsCollection reads this name. That fallback looks
        /// for it one folder above the assembly's folder when writing the default file fails.
        /// ReadSettings uses its filename argument instead.
        /// </summary>
        public string settingsFileName = "Settings.xml";
        public string settingsStartupFileName = "StartupSettings.xml";

        /// <summary>
        /// Both names come from Product constants in the constructor. appName names the logger and
        /// the app data, and appFlexCode is passed to the app data as its code.
        /// </summary>
        private string appName;
        private string appFlexCode;
        public int jobNum;

        /// <summary>
        /// Set by DefaultSettings to a subfolder of the DefaultSettings folder. When that folder
        /// exists but holds no files, it is set instead to a sibling of the calling assembly's
        /// folder.
        /// </summary>
        public string SlopeCatalogPath;
        public string LabelProfileViewPartsPath;

        /// <summary>
        /// The order of steps is required. The two names must exist before the logger and the app
        /// data use them, and BuildFlexAppData must run before DefaultSettings, which writes to
        /// appData.AppPath. The closing log therefore reports the DefaultSettings folder, not the
        /// path logged inside BuildFlexAppData.
        /// </summary>
        public PipeNetworkToolsApp()
        {
            appName = Product.PipeNetworkTools;
            appFlexCode = Product.PipeNetworkToolsFlexCode;

            appLogger = new Logger(appName);

            BuildFlexAppData();
            DefaultSettings();

            // By this point AppPath has already been replaced, so this entry shows the folder that
            // bare settings file names will be rooted in.
            appLogger.Log(LogType.Debug, "PipeNetworkToolsApp", ("Using this settings path: " + appData.AppPath));
        }

        private void BuildFlexAppData()
        {
            string featAndHotFix = featVer + " Hotfix 2";

            // The AppPath logged next is whatever value the app data starts with. DefaultSettings
            // replaces it right after construction, so only this log entry shows it.
            appData = new PipeNetworkFlexAppData(appName, appFlexCode, true, featAndHotFix);
            appLogger.Log(LogType.Debug, "BuildFlexAppData", ("Registry settings path: " + appData.AppPath));
        }

        private void DefaultSettings()
        {
            // Sets a static member of FlexAppProgram. The value is therefore shared by all code in
            // the process that reads it, not just by this instance.
            FlexAppProgram.allow = false;

            // The two GetDirectoryName calls climb from the assembly file to its folder and then
            // to that folder's parent. For example, X\bin\Tool.dll gives X\bin, then X, and the
            // result is X\DefaultSettings. This path comes from the assembly's Location, whereas
            // installationPath comes from its CodeBase.
            string settingsPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), "DefaultSettings");

            // Logged before AppPath is overwritten, so the log keeps the computed folder even if a
            // later step in this method throws.
            appLogger.Log(LogType.Debug, "DefaultSettings", ("User's settings path: " + settingsPath));

            // From here on, appData.AppPath is the DefaultSettings folder. ReadSettings and
            // CreateNewSettingsCollection combine a bare file name such as Settings.xml with it.
            appData.AppPath = settingsPath;

            // The catalog folder defaults to a subfolder of DefaultSettings, e.g.
            // X\DefaultSettings\SlopeCatalogs, and the block below may replace it.
            SlopeCatalogPath = Path.Combine(settingsPath, "SlopeCatalogs");

            try
            {
                // Directory.GetFiles throws when the folder does not exist, and the empty catch
                // below then keeps the DefaultSettings-based path unchanged. Only a folder that
                // exists with no files at its top level switches to the fallback. Subfolders are
                // not counted, because this overload lists top-level files only.
                if (Directory.GetFiles(SlopeCatalogPath).Count() == 0)
                {
                    // Splits the calling assembly's folder on backslashes and replaces the last
                    // segment, so the fallback is a sibling of that folder. For example, the
                    // segments of X\bin become X and SlopeCatalogs.
                    string[] assemblyPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location).Split('\\');
                    assemblyPath[assemblyPath.Length - 1] = "SlopeCatalogs";
                    // The segments are joined with the same separator they were split on, so a
                    // drive letter such as "C:" keeps its separator and the path stays absolute.
                    SlopeCatalogPath = string.Join("\\", assemblyPath);
                }
            }
            catch (Exception e) { }

            // Resolved the same way as SlopeCatalogPath. The DefaultSettings subfolder is kept
            // when it is missing or has files. An empty one is replaced by a sibling of the
            // calling assembly's folder, e.g. X\bin becomes X\LabelProfileViewParts.
            LabelProfileViewPartsPath = Path.Combine(settingsPath, "LabelProfileViewParts");

            try
            {
                if (Directory.GetFiles(LabelProfileViewPartsPath).Count() == 0)
                {
                    string[] assemblyPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location).Split('\\');
                    assemblyPath[assemblyPath.Length - 1] = "LabelProfileViewParts";
                    LabelProfileViewPartsPath = string.Join("\\", assemblyPath);
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Returns a verified collection from one of three sources, tried in this order. First the
        /// drawing's XML, when it exists and ReadSettingsFile is false. Then the settings file
        /// named by filename. Otherwise freshly created defaults. With an empty filename, the
        /// collection keeps whatever FileName SettingsCollection assigns itself. Any exception is
        /// logged, and the collection built so far is still verified and returned, so callers get
        /// defaults for anything that was not read.
        /// </summary>
        public SettingsCollection ReadSettings(bool ReadSettingsFile = false, string filename = "")
        {
            SettingsCollection settingsCollection = new SettingsCollection();

            if (!string.IsNullOrEmpty(filename))
            {
                // A name that includes a folder, relative or absolute, is used exactly as given.
                // The next check only rewrites names that have no folder part.
                settingsCollection.FileName = filename;
            }

            // A name with no folder part, such as Settings.xml, has an empty directory name and is
            // placed in appData.AppPath, giving the DefaultSettings folder plus Settings.xml.
            if (!string.IsNullOrEmpty(filename) && Path.GetDirectoryName(filename).Length == 0)
            {
                settingsCollection.FileName = Path.Combine(appData.AppPath, filename);
            }

            // Product comes from the app data. The replacement collections built by
            // TranslateOldSettings and CreateNewSettingsCollection set the same value themselves.
            settingsCollection.Product = appData.AppName;

            appLogger.Log(LogType.Debug, "ReadSettings", "Full settings path: " + settingsCollection.FileName);

            try
            {
                // Settings stored in the drawing take priority. A non-null string is used unless
                // the caller forces a file read, and in that case the file is never opened. A null
                // string, or ReadSettingsFile set to true, falls through to the file branch.
                String xmlString = GenSettingsFunctions.ReadSettingsFromDrawing(appData);

                if (xmlString != null && !ReadSettingsFile)
                {
                    settingsCollection.ReadSettings(xmlString);
                    // The drawing branch returns straight away, verified the same way as the file
                    // branches, so both paths hand back a collection with every settings type
                    // present.
                    return VerifySettingsContent(settingsCollection);
                }
                else
                {
                    // The file path is the one chosen above: the filename argument, possibly
                    // rooted in AppPath, or the default FileName when no name was passed.
                    string settingsXMLFile = settingsCollection.FileName;

                    if (File.Exists(settingsXMLFile))
                    {
                        using (StreamReader file = new StreamReader(settingsXMLFile))
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            // Loading the whole document first lets the format be decided from the
                            // root's attributes before any settings object reads the file.
                            xmlDocument.Load(file);
                            if (xmlDocument.ChildNodes.Count >= 1)
                            {
                                // Only the document's last top-level node is inspected. That is
                                // the root element unless a comment or processing instruction
                                // follows it. A root with a Version attribute is read as the
                                // current format. A root with attributes but no Version loads
                                // nothing, so VerifySettingsContent fills the empty collection
                                // with defaults. A root with no attributes at all is treated as
                                // the legacy format.
                                if (xmlDocument.ChildNodes[xmlDocument.ChildNodes.Count - 1].Attributes.Count >= 1)
                                {
                                    if (xmlDocument.ChildNodes[xmlDocument.ChildNodes.Count - 1].Attributes.GetNamedItem("Version") != null)
                                    {
                                        // The current-format reader is given the path again and
                                        // reads the file itself, separately from the XmlDocument
                                        // loaded above.
                                        settingsCollection.ReadSettingsFile(settingsXMLFile);
                                    }
                                }
                                else
                                {
                                    // The reader is closed before conversion, so this method no
                                    // longer holds the file open while TranslateOldSettings loads
                                    // it again by path and may write the converted settings back.
                                    file.Close();
                                    // The conversion result replaces the empty collection
                                    // entirely. Its FileName and Product are set inside
                                    // CreateNewSettingsCollection.
                                    settingsCollection = TranslateOldSettings(settingsXMLFile);
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the file is missing, defaults are created and written. The original
                        // filename is passed on, and CreateNewSettingsCollection roots a bare name
                        // against AppPath in the same way, so the defaults target the same path
                        // checked here.
                        settingsCollection = CreateNewSettingsCollection(true, filename);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from the drawing read, XML parsing or conversion all end up here. They
                // are logged and echoed to the console, and the method continues with the
                // collection as it stood, which may be empty or only partly read.
                appLogger.Log(LogType.Error, "ReadSettings", "Error reading settings: ", null, e);
                Console.WriteLine(e.ToString());
            }

            // Verification adds a default instance for each missing settings type and orders the
            // list, so the file branches return the same shape as the drawing branch.
            return VerifySettingsContent(settingsCollection);
        }

        /// <summary>
        /// Converts a legacy file whose Settings root holds one element per setting, with the name
        /// in a key attribute and the value in the element's second attribute. It starts from a
        /// default collection aimed at the same file and overwrites only the properties whose keys
        /// it recognises. The collection is written back only if no element raised an exception.
        /// Unrecognised keys are ignored, and most values that fail to parse become the type's
        /// default rather than an error.
        /// </summary>
        public SettingsCollection TranslateOldSettings(string filename)
        {
            // Cleared by any element whose conversion throws. That stops the write at the end,
            // while the loop carries on with the remaining elements.
            bool settingsCheck = true;

            // Passing false means nothing is written yet. The collection's FileName is set to the
            // legacy file's path, which ReadSettings passes in as a full path.
            SettingsCollection settingsCollection = CreateNewSettingsCollection(false, filename);

            // These three are fetched by position and cast directly. That relies on
            // CreateNewSettingsCollection adding Globals, PNTStartup and General first, in that
            // order. Changing that order makes these casts throw InvalidCastException before any
            // key is read, and ReadSettings then catches it.
            SettingsGlobals settingsGlobal = (SettingsGlobals)settingsCollection.CommandSettings[0];
            SettingsPNTStartup settingsStartup = (SettingsPNTStartup)settingsCollection.CommandSettings[1];
            SettingsGeneral settingsGeneral = (SettingsGeneral)settingsCollection.CommandSettings[2];
            // The remaining settings are looked up by type, so their position in the list does not
            // matter here. A direct cast throws if GetSettingsByType returns some other type.
            SettingsAdjustConnectedPipesElev settingsAdjustConnectPipeElev = (SettingsAdjustConnectedPipesElev)settingsCollection.GetSettingsByType(typeof(SettingsAdjustConnectedPipesElev));
            SettingsAdjustPipeElevationsToSurface settingsAdjustPipeElevSurf = (SettingsAdjustPipeElevationsToSurface)settingsCollection.GetSettingsByType(typeof(SettingsAdjustPipeElevationsToSurface));
            SettingsAlignmentSelectionPrompts settingsAlignmentSelHelp = (SettingsAlignmentSelectionPrompts)settingsCollection.GetSettingsByType(typeof(SettingsAlignmentSelectionPrompts));
            SettingsAssignPipeSlopeValues settingsAssignPipeSlop = (SettingsAssignPipeSlopeValues)settingsCollection.GetSettingsByType(typeof(SettingsAssignPipeSlopeValues));
            SettingsAssignStructureDropValues settingsAssignStructDrop = (SettingsAssignStructureDropValues)settingsCollection.GetSettingsByType(typeof(SettingsAssignStructureDropValues));
            SettingsAssignStructureSkips settingsAssignStructSkip = (SettingsAssignStructureSkips)settingsCollection.GetSettingsByType(typeof(SettingsAssignStructureSkips));
            SettingsCreateProfileOfPipes settingsCreateProfPipe = (SettingsCreateProfileOfPipes)settingsCollection.GetSettingsByType(typeof(SettingsCreateProfileOfPipes));
            SettingsCrossingPipeLabel settingsCrossPipeLbl = (SettingsCrossingPipeLabel)settingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel));
            SettingsCrossingPipeTable settingsCrossPipeTbl = (SettingsCrossingPipeTable)settingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeTable));
            SettingsDrawPartsInPView settingsDrawPartsInPV = (SettingsDrawPartsInPView)settingsCollection.GetSettingsByType(typeof(SettingsDrawPartsInPView));
            SettingsExcavationSurfaceFromPipes settingsExcavSurf = (SettingsExcavationSurfaceFromPipes)settingsCollection.GetSettingsByType(typeof(SettingsExcavationSurfaceFromPipes));
            SettingsFeatureLineFromPipes settingsFLFromPipe = (SettingsFeatureLineFromPipes)settingsCollection.GetSettingsByType(typeof(SettingsFeatureLineFromPipes));
            SettingsLabelProfileViewParts settingsLabPVParts = (SettingsLabelProfileViewParts)settingsCollection.GetSettingsByType(typeof(SettingsLabelProfileViewParts));
            SettingsMatchNetworkParts settingsMatchNetPart = (SettingsMatchNetworkParts)settingsCollection.GetSettingsByType(typeof(SettingsMatchNetworkParts));
            SettingsMergeNetworks settingsMergeNetworks = (SettingsMergeNetworks)settingsCollection.GetSettingsByType(typeof(SettingsMergeNetworks));
            SettingsModifyPartDescriptions settingsModPartDesc = (SettingsModifyPartDescriptions)settingsCollection.GetSettingsByType(typeof(SettingsModifyPartDescriptions));
            SettingsModifyPartReference settingsModPartRef = (SettingsModifyPartReference)settingsCollection.GetSettingsByType(typeof(SettingsModifyPartReference));
            SettingsModifyPartStylesRulesMats settingsModPartSRM = (SettingsModifyPartStylesRulesMats)settingsCollection.GetSettingsByType(typeof(SettingsModifyPartStylesRulesMats));
            SettingsModifyPipeHydraulicProperties settingsModPipeHydro = (SettingsModifyPipeHydraulicProperties)settingsCollection.GetSettingsByType(typeof(SettingsModifyPipeHydraulicProperties));
            SettingsNetworkQuantityLbl settingsNetQuantLbl = (SettingsNetworkQuantityLbl)settingsCollection.GetSettingsByType(typeof(SettingsNetworkQuantityLbl));
            SettingsPartSelectionHelper settingsPrtSelHelp = (SettingsPartSelectionHelper)settingsCollection.GetSettingsByType(typeof(SettingsPartSelectionHelper));
            SettingsPipeLabel settingsPipeLbl = (SettingsPipeLabel)settingsCollection.GetSettingsByType(typeof(SettingsPipeLabel));
            SettingsPipeSlopeSingleMultiple settingsPipeSlopCmd = (SettingsPipeSlopeSingleMultiple)settingsCollection.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple));
            SettingsRaiseLowerPipes settingsRaiseLowerPipe = (SettingsRaiseLowerPipes)settingsCollection.GetSettingsByType(typeof(SettingsRaiseLowerPipes));
            SettingsRenameParts settingsRenameParts = (SettingsRenameParts)settingsCollection.GetSettingsByType(typeof(SettingsRenameParts));
            SettingsServiceConnections settingsServConnect = (SettingsServiceConnections)settingsCollection.GetSettingsByType(typeof(SettingsServiceConnections));
            SettingsSetRimElevations settingsRimElevations = (SettingsSetRimElevations)settingsCollection.GetSettingsByType(typeof(SettingsSetRimElevations));
            SettingsSetSumpDepths settingsSetSumpDepth = (SettingsSetSumpDepths)settingsCollection.GetSettingsByType(typeof(SettingsSetSumpDepths));
            SettingsSplitMergeParts settingsSplitMergePart = (SettingsSplitMergeParts)settingsCollection.GetSettingsByType(typeof(SettingsSplitMergeParts));
            SettingsSplitPipeWithStructure settingsSplitPipeStruct = (SettingsSplitPipeWithStructure)settingsCollection.GetSettingsByType(typeof(SettingsSplitPipeWithStructure));
            SettingsSwapMultipleNetworkParts settingsSwapMultiParts = (SettingsSwapMultipleNetworkParts)settingsCollection.GetSettingsByType(typeof(SettingsSwapMultipleNetworkParts));
            SettingsSwitchPipeStartEndCoords settingsSwitchPipeSECoords = (SettingsSwitchPipeStartEndCoords)settingsCollection.GetSettingsByType(typeof(SettingsSwitchPipeStartEndCoords));
            SettingsSetPipeDepthFromRim settingsPipeDepthRim = (SettingsSetPipeDepthFromRim)settingsCollection.GetSettingsByType(typeof(SettingsSetPipeDepthFromRim));
            // This lookup uses as instead of a cast, so a result of the wrong type gives null
            // rather than throwing at this point.
            SettingsDaylightPipeToSurface daylightPipeToSurf = settingsCollection.GetSettingsByType(typeof(SettingsDaylightPipeToSurface)) as SettingsDaylightPipeToSurface;

            // The file is parsed a second time by path, independently of the reader ReadSettings
            // used to detect the format.
            XmlDocument document = new XmlDocument();
            document.Load(filename);
            // Only children of the root element named Settings are visited, and the foreach casts
            // each one to XmlElement. If no such root exists, the indexer returns null and reading
            // ChildNodes throws outside the per-element try.
            foreach (XmlElement xmlElement in document["Settings"].ChildNodes)
            {
                // The key is read outside the per-element try. An element without a key attribute
                // therefore throws out of this method instead of just clearing settingsCheck, and
                // ReadSettings catches it.
                string key = xmlElement.Attributes["key"].Value;
                try
                {
                    // Reset for each element. The TryParse calls below overwrite them anyway,
                    // writing false, 0, 0.0 or the enum's zero value when parsing fails.
                    bool boolVal = false;
                    double doubleVal = 0.0D;
                    int intVal = 0;
                    AlignMode alignModeVal = AlignMode.Invert;
                    SlopeMode slopeModeVal = SlopeMode.Decimal;

                    // Keys are lowercased before matching, so the case used in the file does not
                    // matter. Every case label below is written in lowercase to match.
                    switch (key.ToLower())
                    {
                        // GENERAL SETTINGS
                        #region General
                        case "gen_currtab":
                            // Accepted only when not negative. "3" sets tab 3 and "-1" leaves the
                            // default tab. An unparsable value such as "abc" parses to 0, passes
                            // the test, and sets tab 0.
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            if (intVal >= 0)
                            {
                                settingsGeneral.CurrentTab = intVal;
                            }
                            break;
                        #endregion

                        // STARTUP SETTINGS
                        #region Startup
                        case "ribbon_saprecall":
                            // Boolean.TryParse accepts only true or false, ignoring case and
                            // surrounding spaces. Any other text, such as 1 or yes, gives false,
                            // so these flags are turned off rather than keeping their defaults.
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsStartup.RecallSlopeAcrossPipes = boolVal;
                            break;
                        case "ribbon_psrecall":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsStartup.RecallSlopePipeStructures = boolVal;
                            break;
                        case "ribbon_ssrecall":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsStartup.RecallSlopeStructureSumps = boolVal;
                            break;
                        case "ribbon_swaprecall":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsStartup.RecallSwapMatchInsert = boolVal;
                            break;
                        case "ribbon_mprecall":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsStartup.RecallModifyParts = boolVal;
                            break;
                        case "ribbon_loadatstartup":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsStartup.ShowRibbon = boolVal;
                            break;
                        #endregion

                        // ALIGNMENT SELECTION PROMPTS SETTINGS
                        #region AlignmentSelectionPrompts
                        case "alignselhelp_offsetleft":
                            // Negative offsets are dropped and the default is kept, e.g. "-2.5" is
                            // ignored while "2.5" is stored. Unparsable text becomes 0.0, which
                            // passes the test. Double.TryParse follows the current culture, so
                            // "1.5" can be read differently under a culture that uses a comma as
                            // the decimal separator.
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            if (doubleVal >= 0)
                            {
                                settingsAlignmentSelHelp.OffsetLeft = doubleVal;
                            }
                            break;
                        case "alignselhelp_offsetright":
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            if (doubleVal >= 0)
                            {
                                settingsAlignmentSelHelp.OffsetRight = doubleVal;
                            }
                            break;
                        case "alignselhelp_offsetstart":
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            if (doubleVal >= 0)
                            {
                                settingsAlignmentSelHelp.OffsetStart = doubleVal;
                            }
                            break;
                        case "alignselhelp_offsetend":
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            if (doubleVal >= 0)
                            {
                                settingsAlignmentSelHelp.OffsetEnd = doubleVal;
                            }
                            break;
                        case "alignselhelp_pipelocatecoords":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsAlignmentSelHelp.PipeLocateCoords = boolVal;
                            break;
                        case "alignselhelp_pipelocatecoordsinsideconstraints":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsAlignmentSelHelp.PipeLocateCoordsInsideConstraints = boolVal;
                            break;
                        case "alignselhelp_pipelocatecross":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsAlignmentSelHelp.PipeLocateCross = boolVal;
                            break;
                        case "alignselhelp_locatestructures":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsAlignmentSelHelp.LocateStructures = boolVal;
                            break;
                        #endregion

                        // ASSIGN PIPE SLOPE SETTINGS
                        #region AssignPipeSlope
                        case "slopeacrosspipes_nulljump":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsPipeSlopCmd.NullJump = boolVal;
                            break;
                        case "slopeacrosspipes_alignmode":
                            // The mode text is compared in lowercase against the three known
                            // names. Any other text matches no case and leaves ElevationMode at
                            // its default, unlike the keys further down that use Enum.TryParse.
                            switch (xmlElement.Attributes[1].Value.ToLower())
                            {
                                case "invert":
                                    settingsPipeSlopCmd.ElevationMode = AlignMode.Invert;
                                    break;
                                case "centerline":
                                    settingsPipeSlopCmd.ElevationMode = AlignMode.Centerline;
                                    break;
                                case "crown":
                                    settingsPipeSlopCmd.ElevationMode = AlignMode.Crown;
                                    break;
                            }
                            break;
                        case "slopeacrosspipes_slopemode":
                            // Only decimal and percentage are recognised, in any letter case.
                            // Other text keeps the default slope mode.
                            switch (xmlElement.Attributes[1].Value.ToLower())
                            {
                                case "decimal":
                                    settingsPipeSlopCmd.SlopeMode = SlopeMode.Decimal;
                                    break;
                                case "percentage":
                                    settingsPipeSlopCmd.SlopeMode = SlopeMode.Percentage;
                                    break;
                            }
                            break;
                        // No range check is applied. Any parsed number is stored, and unparsable
                        // text stores 0.0.
                        case "slopeacrosspipes_flowperc":
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            settingsPipeSlopCmd.FlowPerc = doubleVal;
                            break;
                        case "slopeacrosspipesmulti_kword":
                            settingsPipeSlopCmd.Multi_kWord = xmlElement.Attributes[1].Value;
                            break;
                        case "slopeacrosspipessingle_kword":
                            settingsPipeSlopCmd.Single_kWord = xmlElement.Attributes[1].Value;
                            break;
                        // The two keys share one body, so a value under either name ends up in
                        // SlopeCatalogName. If both appear, whichever comes later in the file
                        // wins.
                        case "slopeacrosspipesstandminpipeslope":
                        case "slopeacrosspipesslopecatalogname":
                            settingsPipeSlopCmd.SlopeCatalogName = xmlElement.Attributes[1].Value;
                            break;
                        case "slopeacrosspipesusecatalog":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsPipeSlopCmd.UseCatalog = boolVal;
                            break;
                        #endregion

                        // PIPE LABEL SETTINGS
                        #region PipeLabel
                        case "pipelbl_alignmode":
                            // This Enum.TryParse overload is case-sensitive and also accepts
                            // numeric text, even a number that matches no member. "Crown" is
                            // taken, but "crown" fails and stores the enum's zero value instead of
                            // keeping the default.
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            settingsPipeLbl.AlignPipesMode = alignModeVal;
                            break;
                        case "pipelbl_surfelev":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsPipeLbl.LabelSurfaceElevation = boolVal;
                            break;
                        case "pipelbl_prec":
                            // Int32.Parse throws on anything that is not an integer, e.g. "two".
                            // The catch below then clears settingsCheck, so one bad precision
                            // value keeps the whole converted file from being written. The keys
                            // after it are still applied in memory.
                            settingsPipeLbl.Precision = Int32.Parse(xmlElement.Attributes[1].Value);
                            break;
                        case "pipelbl_caps":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsPipeLbl.AllCaps = boolVal;
                            break;
                        case "pipelbl_abbrcrown":
                            settingsPipeLbl.AbbreviationCrown = xmlElement.Attributes[1].Value;
                            break;
                        case "pipelbl_abbrcrownwall":
                            settingsPipeLbl.AbbreviationCrownWithWall = xmlElement.Attributes[1].Value;
                            break;
                        case "pipelbl_abbrcl":
                            settingsPipeLbl.AbbreviationCenterline = xmlElement.Attributes[1].Value;
                            break;
                        case "pipelbl_abbrinvert":
                            settingsPipeLbl.AbbreviationInvert = xmlElement.Attributes[1].Value;
                            break;
                        case "pipelbl_abbrinvertwall":
                            settingsPipeLbl.AbbreviationInvertWithWall = xmlElement.Attributes[1].Value;
                            break;
                        case "pipelbl_mleader":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsPipeLbl.UseMLeader = boolVal;
                            break;
                        case "pipelbl_lblstation":
                            // These blocks declare their own booleans with distinct names because
                            // all sections of a switch share one scope. They behave the same as
                            // the shared boolVal.
                            Boolean lblstation = false;
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out lblstation);
                            settingsPipeLbl.LabelAlignmentStation = lblstation;
                            break;
                        case "pipelbl_lbloffset":
                            Boolean lbloffset = false;
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out lbloffset);
                            settingsPipeLbl.LabelStationOffset = lbloffset;
                            break;
                        case "pipelbl_lblside":
                            Boolean lblside = false;
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out lblside);
                            settingsPipeLbl.LabelAlignmentSide = lblside;
                            break;
                        #endregion

                        // CROSSING PIPE LABEL SETTINGS
                        #region CrossingPipeLabel
                        case "xpipelbl_lblplan":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.LabelPlan = boolVal;
                            break;
                        case "xpipelbl_lblprof":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.LabelProfile = boolVal;
                            break;
                        case "xpipelbl_crosslbl":
                            settingsCrossPipeLbl.CrossingTitle = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelbl_highpipe":
                            // High and low pipe modes use the same lowercase text match as the
                            // slope command, so unknown text keeps the current default.
                            switch (xmlElement.Attributes[1].Value.ToLower())
                            {
                                case "invert":
                                    settingsCrossPipeLbl.HighPipe = AlignMode.Invert;
                                    break;
                                case "centerline":
                                    settingsCrossPipeLbl.HighPipe = AlignMode.Centerline;
                                    break;
                                case "crown":
                                    settingsCrossPipeLbl.HighPipe = AlignMode.Crown;
                                    break;
                            }
                            break;
                        case "xpipelbl_lowpipe":
                            switch (xmlElement.Attributes[1].Value.ToLower())
                            {
                                case "invert":
                                    settingsCrossPipeLbl.LowPipe = AlignMode.Invert;
                                    break;
                                case "centerline":
                                    settingsCrossPipeLbl.LowPipe = AlignMode.Centerline;
                                    break;
                                case "crown":
                                    settingsCrossPipeLbl.LowPipe = AlignMode.Crown;
                                    break;
                            }
                            break;
                        case "xpipelbl_surfelev":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.LabelSurfaceElevation = boolVal;
                            break;
                        case "xpipelbl_incsep":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.IncludeSeparation = boolVal;
                            break;
                        case "xpipelbl_prec":
                            // Precision is not range-checked here. "2" stores 2, and unparsable
                            // text stores 0.
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeLbl.Precision = intVal;
                            break;
                        case "xpipelbl_sepftin":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.LabelSeparationInFeet = boolVal;
                            break;
                        case "xpipelbl_partsizename":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.UsePartSizeName = boolVal;
                            break;
                        case "xpipelbl_descsuffix":
                            settingsCrossPipeLbl.DescriptionSuffix = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelbl_abbrcrown":
                            settingsCrossPipeLbl.AbbreviationCrown = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelbl_abbrcrownwall":
                            settingsCrossPipeLbl.AbbreviationCrownWithWall = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelbl_abbrcl":
                            settingsCrossPipeLbl.AbbreviationCenterline = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelbl_abbrinvert":
                            settingsCrossPipeLbl.AbbreviationInvert = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelbl_abbrinvertwall":
                            settingsCrossPipeLbl.AbbreviationInvertWithWall = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelbl_caps":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.AllCaps = boolVal;
                            break;
                        case "xpipelbl_lblstation":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.LabelAlignmentStation = boolVal;
                            break;
                        case "xpipelbl_lbloffset":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.LabelAlignmentOffset = boolVal;
                            break;
                        case "xpipelbl_lblside":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.LabelAlignmentSide = boolVal;
                            break;
                        case "xpipelbl_kword":
                            settingsCrossPipeLbl.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelblupdate_kword":
                            settingsCrossPipeLbl.UpdateKeyword = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelblcounter":
                            // The counter is taken as it stands in the legacy file, including
                            // negative numbers. Unparsable text resets it to 0.
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeLbl.LabelCounter = intVal;
                            break;
                        case "xpipelblcountcrossings":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.CountCrossings = boolVal;
                            break;
                        case "xpipelbladduncountedcrossings":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.AddUncountedCrossings = boolVal;
                            break;
                        case "xpipelblcountprefix":
                            settingsCrossPipeLbl.CountPrefix = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelblcountsuffix":
                            settingsCrossPipeLbl.CountSuffix = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelblseparationprefix":
                            settingsCrossPipeLbl.SeparationPrefix = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipelblconflictlabel":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeLbl.ConflictLabel = boolVal;
                            break;
                        case "xpipelblconflicttext":
                            settingsCrossPipeLbl.ConflictText = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // CROSSING PIPE TABLE SETTINGS
                        #region CrossingPipeTable
                        case "xpipetableupdate_kword":
                            settingsCrossPipeTbl.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetable_caps":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.AllCaps = boolVal;
                            break;
                        case "xpipetable_prec":
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeTbl.Precision = intVal;
                            break;
                        case "xpipetable_highpipe":
                            // Same lowercase text match as the crossing label modes. The table
                            // keeps its own higher and lower pipe modes, separate from the
                            // label's.
                            switch (xmlElement.Attributes[1].Value.ToLower())
                            {
                                case "invert":
                                    settingsCrossPipeTbl.HigherPipe = AlignMode.Invert;
                                    break;
                                case "centerline":
                                    settingsCrossPipeTbl.HigherPipe = AlignMode.Centerline;
                                    break;
                                case "crown":
                                    settingsCrossPipeTbl.HigherPipe = AlignMode.Crown;
                                    break;
                            }
                            break;
                        case "xpipetable_lowpipe":
                            switch (xmlElement.Attributes[1].Value.ToLower())
                            {
                                case "invert":
                                    settingsCrossPipeTbl.LowerPipe = AlignMode.Invert;
                                    break;
                                case "centerline":
                                    settingsCrossPipeTbl.LowerPipe = AlignMode.Centerline;
                                    break;
                                case "crown":
                                    settingsCrossPipeTbl.LowerPipe = AlignMode.Crown;
                                    break;
                            }
                            break;
                        case "xpipetable_showcounter":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.ShowCounter = boolVal;
                            break;
                        case "xpipetable_showalignment":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.ShowAlignment = boolVal;
                            break;
                        case "xpipetable_showoffset":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.ShowOffset = boolVal;
                            break;
                        case "xpipetable_showsurface":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.ShowSurface = boolVal;
                            break;
                        case "xpipetable_showseparation":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.ShowSeparation = boolVal;
                            break;
                        case "xpipetable_highwall":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.LabelHigherWallOuterWall = boolVal;
                            break;
                        case "xpipetable_lowwall":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.LabelLowerPipeOuterWall = boolVal;
                            break;
                        case "xpipetable_partsizename":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.UsePartSizename = boolVal;
                            break;
                        case "xpipetable_description":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCrossPipeTbl.UseDescription = boolVal;
                            break;
                        case "xpipetableheading":
                            settingsCrossPipeTbl.TableHeading = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetableheader_highpipe":
                            settingsCrossPipeTbl.HigherPipeColumnHeader = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetableheader_lowpipe":
                            settingsCrossPipeTbl.LowerPipeColumnHeader = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetableheader_showcounter":
                            settingsCrossPipeTbl.ShowCounterColumnHeader = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetableheader_showalignment":
                            settingsCrossPipeTbl.ShowAlignmentColumnHeader = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetableheader_showoffset":
                            settingsCrossPipeTbl.ShowOffsetColumnHeader = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetableheader_showsurface":
                            settingsCrossPipeTbl.ShowSurfaceColumnHeader = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetableheader_showseparation":
                            settingsCrossPipeTbl.ShowSeparationColumnHeader = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetablelayer":
                            settingsCrossPipeTbl.TableLayer = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetablestyle":
                            settingsCrossPipeTbl.TableStyle = xmlElement.Attributes[1].Value;
                            break;
                        case "xpipetablecol_showcounter":
                            // Column indexes are copied without any check on range or uniqueness.
                            // Unparsable text gives 0.
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeTbl.ShowCounterColumnIndex = intVal;
                            break;
                        case "xpipetablecol_showalignment":
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeTbl.ShowAlignmentColumnIndex = intVal;
                            break;
                        case "xpipetablecol_showoffset":
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeTbl.ShowOffsetColumnIndex = intVal;
                            break;
                        case "xpipetablecol_showsurface":
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeTbl.ShowSurfaceColumnIndex = intVal;
                            break;
                        case "xpipetablecol_showhighpipe":
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeTbl.ShowHighPipeColumnIndex = intVal;
                            break;
                        case "xpipetablecol_showlowpipe":
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeTbl.ShowLowPipeColumnIndex = intVal;
                            break;
                        case "xpipetablecol_showseparation":
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsCrossPipeTbl.ShowSeparationColumnIndex = intVal;
                            break;
                        #endregion

                        // ADJUST PIPE ELEVATIONS TO SURFACE SETTINGS
                        #region AdjustPipeElevationsToSurface
                        case "pipetosurf_alignmode":
                            // This align mode goes through case-sensitive Enum.TryParse, while the
                            // slope mode just below uses the lowercase text match. The two
                            // settings of one command therefore react differently to lowercase
                            // text.
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            settingsAdjustPipeElevSurf.ElevationMode = alignModeVal;
                            break;
                        case "pipetosurf_slopemode":
                            switch (xmlElement.Attributes[1].Value.ToLower())
                            {
                                case "decimal":
                                    settingsAdjustPipeElevSurf.SlopeMode = SlopeMode.Decimal;
                                    break;
                                case "percentage":
                                    settingsAdjustPipeElevSurf.SlopeMode = SlopeMode.Percentage;
                                    break;
                            }
                            break;
                        #endregion

                        // RAISE LOWER PIPE SETTINGS
                        #region RaiseLowerPipe
                        case "rlpipes_alignmode":
                            // Both modes here use Enum.TryParse, so a failed parse stores the zero
                            // value of AlignMode or SlopeMode rather than leaving the default.
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            settingsRaiseLowerPipe.ElevationMode = alignModeVal;
                            break;
                        case "rlpipes_slopemode":
                            Enum.TryParse<SlopeMode>(xmlElement.Attributes[1].Value, out slopeModeVal);
                            settingsRaiseLowerPipe.SlopeMode = slopeModeVal;
                            break;
                        case "rlpipes_kword":
                            settingsRaiseLowerPipe.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "rlpipes_fkword":
                            settingsRaiseLowerPipe.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // DAYLIGHT PIPE SETTINGS
                        #region DaylightPipe
                        case "daylightpipe_alignmode":
                            // These assignments go through the reference obtained with as. A null
                            // there would make them throw inside the try, which clears
                            // settingsCheck while the loop continues.
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            daylightPipeToSurf.ElevationMode = alignModeVal;
                            break;
                        case "daylightpipe_slopemode":
                            Enum.TryParse<SlopeMode>(xmlElement.Attributes[1].Value, out slopeModeVal);
                            daylightPipeToSurf.SlopeMode = slopeModeVal;
                            break;
                        #endregion

                        // ADJUST PIPE CONNECTIONS SETTINGS
                        #region AdjustPipeConnections
                        case "adjuststructure_alignmode":
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            break;
                        case "adjuststructure_slopemode":
                            Enum.TryParse<SlopeMode>(xmlElement.Attributes[1].Value, out slopeModeVal);
                            break;
                        #endregion

                        // SERVICE CONNECTIONS SETTINGS
                        #region ServiceConnections
                        case "wye_alignmode":
                        // The older wye keys share bodies with the service keys, so both feed the
                        // same ServiceConnections properties. The later element in the file
                        // overrides the earlier one.
                        case "service_alignmode":
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            settingsServConnect.ElevationMode = alignModeVal;
                            break;
                        case "wye_slopemode":
                        case "service_slopemode":
                            Enum.TryParse<SlopeMode>(xmlElement.Attributes[1].Value, out slopeModeVal);
                            settingsServConnect.SlopeMode = slopeModeVal;
                            break;
                        case "wye_connelevdefault":
                            // Both defaults are stored without range checks. Unparsable text
                            // stores 0.0.
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            settingsServConnect.ConnectionElevDefault = doubleVal;
                            break;
                        case "service_pipeslopedefault":
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            settingsServConnect.ServicePipeSlopeDefault = doubleVal;
                            break;
                        #endregion

                        // DRAW PIPE DEPTH SETTINGS
                        #region DrawPipeDepth
                        case "pipedepth_alignmode":
                            // Same Enum.TryParse behaviour as the other align and slope modes:
                            // exact member names or numbers are accepted, and anything else gives
                            // the zero value.
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            settingsPipeDepthRim.ElevationMode = alignModeVal;
                            break;
                        case "pipedepth_slopemode":
                            Enum.TryParse<SlopeMode>(xmlElement.Attributes[1].Value, out slopeModeVal);
                            settingsPipeDepthRim.SlopeMode = slopeModeVal;
                            break;
                        case "pipedepth_kword":
                            settingsPipeDepthRim.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // CREATE PROF VIEW PIPE SETTINGS
                        #region CreatePipeProfile
                        case "profpipe_alignmode":
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            settingsCreateProfPipe.ElevationMode = alignModeVal;
                            break;
                        case "profpipe_usec3dlayer":
                            // UseCivilSettings is only a flag. The layer, style and label set
                            // strings that follow are stored as given, whatever its value.
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsCreateProfPipe.UseCivilSettings = boolVal;
                            break;
                        case "profpipe_layer":
                            settingsCreateProfPipe.ObjectLayer = xmlElement.Attributes[1].Value;
                            break;
                        case "profpipe_style":
                            settingsCreateProfPipe.ObjectStyle = xmlElement.Attributes[1].Value;
                            break;
                        case "profpipe_styleset":
                            settingsCreateProfPipe.LabelSet = xmlElement.Attributes[1].Value;
                            break;
                        case "profpipe_kword":
                            settingsCreateProfPipe.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "profpipe_fkword":
                            settingsCreateProfPipe.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // FEATURE LINE FROM PIPES SETTINGS
                        #region FeatureLineFromPipes
                        case "flpipe_alignmode":
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            settingsFLFromPipe.ElevationMode = alignModeVal;
                            break;
                        case "flpipe_poly":
                            // The polyline and civil-settings flags are independent booleans.
                            // Layer, style and site are stored as raw text without checking that
                            // they exist.
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsFLFromPipe.CreateAs3DPoly = boolVal;
                            break;
                        case "flpipe_usec3dlayer":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsFLFromPipe.UseCivilSettings = boolVal;
                            break;
                        case "flpipe_layer":
                            settingsFLFromPipe.ObjectLayer = xmlElement.Attributes[1].Value;
                            break;
                        case "flpipe_style":
                            settingsFLFromPipe.ObjectStyle = xmlElement.Attributes[1].Value;
                            break;
                        case "flpipe_site":
                            settingsFLFromPipe.ObjectSite = xmlElement.Attributes[1].Value;
                            break;
                        case "flpipe_kword":
                            settingsFLFromPipe.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "flpipe_fkword":
                            settingsFLFromPipe.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // SWAP PARTS SETTINGS
                        #region SwapParts
                        case "swapparts_kword":
                            settingsSwapMultiParts.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "swapparts_fkword":
                            settingsSwapMultiParts.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        case "swappartsalign":
                            // Uses case-sensitive Enum.TryParse like the other align modes, so
                            // lowercase text stores the zero value.
                            Enum.TryParse<AlignMode>(xmlElement.Attributes[1].Value, out alignModeVal);
                            settingsSwapMultiParts.ElevationMode = alignModeVal;
                            break;
                        case "swappartsmaintaindescs":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsSwapMultiParts.MaintainDescriptions = boolVal;
                            break;
                        #endregion

                        // MODIFY PART STYLE SETTINGS
                        #region ModifyPartStyle
                        case "mulpartsty_partlist":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsModPartSRM.ApplyNetworkPartsList = boolVal;
                            break;
                        case "mulpartsty_manual":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsModPartSRM.ApplyManual = boolVal;
                            break;
                        case "mulpartsty_style":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsModPartSRM.ApplyStyle = boolVal;
                            break;
                        case "mulpartsty_rule":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsModPartSRM.ApplyRule = boolVal;
                            break;
                        case "mulpartsty_mat":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsModPartSRM.ApplyMaterial = boolVal;
                            break;
                        case "mulpartsty_kword":
                            settingsModPartSRM.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "mulpartsty_fkword":
                            settingsModPartSRM.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // RENAME PARTS SETTINGS
                        #region RenameParts
                        case "renparts_inclstruct":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsRenameParts.IncludeStruct = boolVal;
                            break;
                        case "renparts_structformat":
                            settingsRenameParts.StructureFormat = xmlElement.Attributes[1].Value;
                            break;
                        case "renparts_structnumformat":
                            settingsRenameParts.StructureNumberFormat = xmlElement.Attributes[1].Value;
                            break;
                        case "renparts_structincr":
                            // Increments are stored as parsed, with no check for zero or negative
                            // values. Unparsable text yields 0.
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsRenameParts.StructureIncrement = intVal;
                            break;
                        case "renparts_inclpipe":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsRenameParts.IncludePipe = boolVal;
                            break;
                        case "renparts_pipeformat":
                            settingsRenameParts.PipeFormat = xmlElement.Attributes[1].Value;
                            break;
                        case "renparts_pipenumformat":
                            settingsRenameParts.PipeNumberFormat = xmlElement.Attributes[1].Value;
                            break;
                        case "renparts_pipeincr":
                            Int32.TryParse(xmlElement.Attributes[1].Value, out intVal);
                            settingsRenameParts.PipeIncrement = intVal;
                            break;
                        case "renparts_kword":
                            settingsRenameParts.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "renparts_fkword":
                            settingsRenameParts.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // MODIFY PART REFERENCE SETTINGS
                        #region ModifyPartReference
                        case "modref_kword":
                            settingsModPartRef.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "modref_fkword":
                            settingsModPartRef.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        case "modref_typekword":
                            settingsModPartRef.TypeKeyword = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // MODIFY PIPE HYDRAULIC PROPERTIES SETTINGS
                        #region ModifyPipeHydraulicProperties
                        case "pipehyd_kword":
                            settingsModPipeHydro.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "pipehyd_fkword":
                            settingsModPipeHydro.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        case "pipehyd_typekword":
                            settingsModPipeHydro.TypeKeyword = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // MODIFY PART DESCRIPTIONS SETTINGS
                        #region ModifyPartDescriptions
                        case "moddesc_kword":
                            settingsModPartDesc.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "moddesc_fkword":
                            settingsModPartDesc.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // PARTS HELPER SETTINGS
                        #region PartsHelper
                        case "parthelp_kword":
                            settingsPrtSelHelp.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "parthelp_fkword":
                            settingsPrtSelHelp.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // NETWORK QUANTITY LABEL SETTINGS
                        #region NetworkQuantityLabel
                        case "netquant_kword":
                            settingsNetQuantLbl.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "netquant_fkword":
                            settingsNetQuantLbl.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // SET STRUCTURE SUMP DEPTHS SETTINGS
                        #region SetSumpDepth
                        case "setsump_kword":
                            settingsSetSumpDepth.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "setsump_fkword":
                            settingsSetSumpDepth.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // ASSIGN STRUCTURE SKIPS SETTINGS
                        #region AssignStructureSkips
                        case "assignskip_kword":
                            settingsAssignStructSkip.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "assignskip_fkword":
                            settingsAssignStructSkip.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // ASSIGN STRUCTURE DROPS SETTINGS
                        #region AssignStructureDrops
                        case "assigndrop_kword":
                            settingsAssignStructDrop.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "assigndrop_fkword":
                            settingsAssignStructDrop.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // ASSIGN PIPE SLOPES SETTINGS
                        #region AssignPipeSlopes
                        case "assignslope_kword":
                            settingsAssignPipeSlop.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "assignslope_fkword":
                            settingsAssignPipeSlop.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // DRAW PARTS IN PROFILE VIEW SETTINGS
                        #region DrawPartInProf
                        case "projparts_kword":
                            settingsDrawPartsInPV.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "projparts_fkword":
                            settingsDrawPartsInPV.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // SET RIM ELEVATIONS SETTINGS
                        #region SetRimElevations
                        case "setstructrim_kword":
                            settingsRimElevations.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "setstructrim_fkword":
                            settingsRimElevations.FilterKey = xmlElement.Attributes[1].Value;
                            break;
                        case "setstructrim_modekword":
                            settingsRimElevations.Mode = xmlElement.Attributes[1].Value;
                            break;
                        case "setstructrim_lastusedelev":
                            // Elevation and adjustment values accept negative numbers, unlike the
                            // alignment offsets above. Unparsable text yields 0.0.
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            settingsRimElevations.LastUsedElevation = doubleVal;
                            break;
                        case "setstructrim_adjustvalue":
                            Double.TryParse(xmlElement.Attributes[1].Value, out doubleVal);
                            settingsRimElevations.AdjustValue = doubleVal;
                            break;
                        #endregion

                        // LABELS IN PROFILE VIEW SETTINGS
                        #region LabelsInProfileView
                        case "lpvsetting":
                            // Setting is copied as raw text. The prefix and suffix flags and their
                            // texts are stored separately, each from its own key.
                            settingsLabPVParts.Setting = xmlElement.Attributes[1].Value;
                            break;
                        case "lpvfilterprefix":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsLabPVParts.FilterPrefix = boolVal;
                            break;
                        case "lpvfiltersuffix":
                            Boolean.TryParse(xmlElement.Attributes[1].Value, out boolVal);
                            settingsLabPVParts.FilterSuffix = boolVal;
                            break;
                        case "lpvfilterprefixtxt":
                            settingsLabPVParts.FilterPrefixText = xmlElement.Attributes[1].Value;
                            break;
                        case "lpvfiltersuffixtxt":
                            settingsLabPVParts.FilterSuffixText = xmlElement.Attributes[1].Value;
                            break;
                        case "lpv_kword":
                            settingsLabPVParts.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "lpv_fword ":
                            settingsLabPVParts.FilterKeyword = xmlElement.Attributes[1].Value;
                            break;
                        #endregion

                        // MERGE NETWORKS USING STRUCTURE SETTINGS
                        #region MergeNetworksUsingStructure
                        case "netmergesplit_kword":
                            settingsMergeNetworks.Keyword = xmlElement.Attributes[1].Value;
                            break;
                        case "netmergesplit_fkword":
                            settingsMergeNetworks.FilterKeyword = xmlElement.Attributes[1].Value;
                            break;
                        case "netmergesplit_netnameformat":
                            settingsMergeNetworks.NetworkNameFormat = xmlElement.Attributes[1].Value;
                            break;
                        case "netmergesplit_countercode":
                            settingsMergeNetworks.CounterCode = xmlElement.Attributes[1].Value;
                            break;
                        #endregion
                    }
                }
                catch (Exception)
                {
                    settingsCheck = false;
                }
            }

            // Only a conversion with no failed element is sorted and written. Otherwise the
            // converted values are returned in memory only, and this method does not write the
            // file.
            if (settingsCheck == true)
            {
                // Ordering uses SettingsBase.CompareTo before the write, so the file is written in
                // that order rather than in the order the defaults were added.
                settingsCollection.CommandSettings.Sort(delegate(SettingsBase x, SettingsBase y)
                {
                    return x.CompareTo(y);
                });

                settingsCollection.WriteSettingsFile();
            }

            // The returned collection is not yet verified. ReadSettings passes it through
            // VerifySettingsContent, which also reorders it by OrderId.
            return settingsCollection;
        }

        /// <summary>
        /// Builds one default instance of each of the 39 settings types, in a fixed order, and
        /// optionally writes them out. The file name is rooted in appData.AppPath when it has no
        /// folder part. A null or empty name leaves FileName as SettingsCollection sets it.
        /// </summary>
        public SettingsCollection CreateNewSettingsCollection(bool writeFile = false, string filename = null)
        {
            SettingsCollection settingsCollection = new SettingsCollection();

            if (!string.IsNullOrEmpty(filename))
            {
                settingsCollection.FileName = filename;

                if (Path.GetDirectoryName(filename).Length == 0)
                {
                    settingsCollection.FileName = Path.Combine(appData.AppPath, filename);
                }
            }

            settingsCollection.Product = appData.AppName;

            //Add new settings
            settingsCollection.CommandSettings.Add(new SettingsGlobals());
            // Globals must stay first, PNTStartup second and General third, for the positional
            // casts in TranslateOldSettings.
            settingsCollection.CommandSettings.Add(new SettingsPNTStartup());

            // This list and the type list in VerifySettingsContent name the same 39 types in the
            // same order. A new settings type needs adding to both. If it is only added here,
            // collections read from a drawing or file that lack it never get it.
            settingsCollection.CommandSettings.Add(new SettingsGeneral());
            settingsCollection.CommandSettings.Add(new SettingsAlignmentSelectionPrompts());
            settingsCollection.CommandSettings.Add(new SettingsPartSelectionHelper());
            settingsCollection.CommandSettings.Add(new SettingsNetworkQuantityLbl());
            settingsCollection.CommandSettings.Add(new SettingsFeatureLineFromPipes());
            settingsCollection.CommandSettings.Add(new SettingsCreateProfileOfPipes());
            settingsCollection.CommandSettings.Add(new SettingsSwapMultipleNetworkParts());
            settingsCollection.CommandSettings.Add(new SettingsMatchNetworkParts());
            settingsCollection.CommandSettings.Add(new SettingsSplitPipeWithStructure());
            settingsCollection.CommandSettings.Add(new SettingsRenameParts());
            settingsCollection.CommandSettings.Add(new SettingsModifyPartDescriptions());
            settingsCollection.CommandSettings.Add(new SettingsModifyPartReference());
            settingsCollection.CommandSettings.Add(new SettingsModifyPartStylesRulesMats());
            settingsCollection.CommandSettings.Add(new SettingsSwitchPipeStartEndCoords());
            settingsCollection.CommandSettings.Add(new SettingsModifyPipeHydraulicProperties());
            settingsCollection.CommandSettings.Add(new SettingsSetRimElevations());
            settingsCollection.CommandSettings.Add(new SettingsSetPipeDepthFromRim());
            settingsCollection.CommandSettings.Add(new SettingsAdjustConnectedPipesElev());
            settingsCollection.CommandSettings.Add(new SettingsSetSumpDepths());
            settingsCollection.CommandSettings.Add(new SettingsPipeSlopeSingleMultiple());
            settingsCollection.CommandSettings.Add(new SettingsAssignStructureDropValues());
            settingsCollection.CommandSettings.Add(new SettingsAssignStructureSkips());
            settingsCollection.CommandSettings.Add(new SettingsAssignPipeSlopeValues());
            settingsCollection.CommandSettings.Add(new SettingsAdjustPipeElevationsToSurface());
            settingsCollection.CommandSettings.Add(new SettingsRaiseLowerPipes());
            settingsCollection.CommandSettings.Add(new SettingsDaylightPipeToSurface());
            settingsCollection.CommandSettings.Add(new SettingsServiceConnections());
            settingsCollection.CommandSettings.Add(new SettingsServicesTable());
            settingsCollection.CommandSettings.Add(new SettingsCrossingPipeLabel());
            settingsCollection.CommandSettings.Add(new SettingsCrossingPipeTable());
            settingsCollection.CommandSettings.Add(new SettingsPipeLabel());
            settingsCollection.CommandSettings.Add(new SettingsLabelProfileViewParts());
            settingsCollection.CommandSettings.Add(new SettingsDrawPartsInPView());
            settingsCollection.CommandSettings.Add(new SettingsMergeNetworks());
            settingsCollection.CommandSettings.Add(new SettingsSplitMergeParts());
            settingsCollection.CommandSettings.Add(new SettingsExcavationSurfaceFromPipes());
            settingsCollection.CommandSettings.Add(new SettingsFindReplaceNameDesc());

            //Write the default settings file
            if (writeFile)
            {
                // Defaults are written first. Only if that write reports failure does the method
                // try a settingsFileName one folder above the assembly's folder instead, e.g.
                // X\bin\Tool.dll leads to X\Settings.xml.
                if (!settingsCollection.WriteSettingsFile())
                {
                    string settingsXMLFile = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).Parent.FullName, settingsFileName);
                    if (File.Exists(settingsXMLFile))
                    {
                        using (StreamReader file = new StreamReader(settingsXMLFile))
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            xmlDocument.Load(file);
                            if (xmlDocument.ChildNodes.Count >= 1)
                            {
                                // Unlike ReadSettings, this check only requires the last top-level
                                // node to have some attribute, not a Version attribute, before
                                // reading the file over the defaults.
                                if (xmlDocument.ChildNodes[xmlDocument.ChildNodes.Count - 1].Attributes.Count >= 1)
                                {
                                    // Values from this file replace the defaults already added.
                                    // The in-memory defaults remain only where ReadSettingsFile
                                    // leaves them.
                                    settingsCollection.ReadSettingsFile(settingsXMLFile);
                                }
                            }
                        }
                    }
                }
            }

            // Returned unverified. Callers that need every type guaranteed, such as ReadSettings,
            // pass the result through VerifySettingsContent.
            return settingsCollection;
        }

        /// <summary>
        /// Checks for valid setting types in the given SettingsCollection.  If a setting is not found, then a new one is added to the SettingsCollection with the default properties.
        /// </summary>
        public SettingsCollection VerifySettingsContent(SettingsCollection settingsCollection)
        {
            // The required types, in the same order that CreateNewSettingsCollection adds them.
            // Each one needs a public parameterless constructor for Activator.CreateInstance
            // below.
            List<Type> settingTypes = new List<Type>
            {
                typeof(SettingsGlobals),
                typeof(SettingsPNTStartup),
                typeof(SettingsGeneral),
                typeof(SettingsAlignmentSelectionPrompts),
                typeof(SettingsPartSelectionHelper),
                typeof(SettingsNetworkQuantityLbl),
                typeof(SettingsFeatureLineFromPipes),
                typeof(SettingsCreateProfileOfPipes),
                typeof(SettingsSwapMultipleNetworkParts),
                typeof(SettingsMatchNetworkParts),
                typeof(SettingsSplitPipeWithStructure),
                typeof(SettingsRenameParts),
                typeof(SettingsModifyPartDescriptions),
                typeof(SettingsModifyPartReference),
                typeof(SettingsModifyPartStylesRulesMats),
                typeof(SettingsSwitchPipeStartEndCoords),
                typeof(SettingsModifyPipeHydraulicProperties),
                typeof(SettingsSetRimElevations),
                typeof(SettingsSetPipeDepthFromRim),
                typeof(SettingsAdjustConnectedPipesElev),
                typeof(SettingsSetSumpDepths),
                typeof(SettingsPipeSlopeSingleMultiple),
                typeof(SettingsAssignStructureDropValues),
                typeof(SettingsAssignStructureSkips),
                typeof(SettingsAssignPipeSlopeValues),
                typeof(SettingsAdjustPipeElevationsToSurface),
                typeof(SettingsRaiseLowerPipes),
                typeof(SettingsDaylightPipeToSurface),
                typeof(SettingsServiceConnections),
                typeof(SettingsServicesTable),
                typeof(SettingsCrossingPipeLabel),
                typeof(SettingsCrossingPipeTable),
                typeof(SettingsPipeLabel),
                typeof(SettingsLabelProfileViewParts),
                typeof(SettingsDrawPartsInPView),
                typeof(SettingsMergeNetworks),
                typeof(SettingsSplitMergeParts),
                typeof(SettingsExcavationSurfaceFromPipes),
                typeof(SettingsFindReplaceNameDesc)
            };

            foreach (Type settingType in settingTypes)
            {
                // A type counts as present only on an exact runtime type match, so a subclass
                // instance does not satisfy it, and duplicates already in the list are left in
                // place. For example, a collection holding only SettingsGeneral and
                // SettingsPipeLabel gets 37 default instances appended.
                if (settingsCollection.CommandSettings
                    .Where<SettingsBase>(checkType => checkType.GetType() != null && checkType.GetType() == settingType)
                    .Count<SettingsBase>() == 0)
                {
                    // The new instance carries only the defaults its constructor sets, so a
                    // setting missing from a drawing or file behaves as if it were freshly
                    // created.
                    settingsCollection.CommandSettings.Add(Activator.CreateInstance(settingType) as SettingsBase);
                }
            }

            // OrderBy is a stable sort, so instances with the same OrderId keep their relative
            // order. The list is replaced by a new one rather than sorted in place, and the same
            // collection object is returned.
            settingsCollection.CommandSettings = settingsCollection.CommandSettings
                .OrderBy(x => x.OrderId)
                .ToList<SettingsBase>();

            return settingsCollection;
        }

        /// <summary>
        /// Static so that the installationPath field initializer can call it. CodeBase keeps the
        /// assembly's original location even when Location points at a shadow copy.
        /// </summary>
        public static string AssemblyDirectory()
        {
            // CodeBase is a file URI with characters such as spaces escaped. UriBuilder exposes
            // its path part, and UnescapeDataString turns %20 back into a space before the folder
            // is taken, so a folder named My Tools comes back with its space rather than as
            // My%20Tools.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }
    }
}
