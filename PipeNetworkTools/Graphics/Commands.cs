/*
 * Maps command names to fixed WPF pack URI strings for their icon images, so UI code can ask for
 * an icon by property name instead of spelling out the resource path. Every value is a static,
 * get-only auto-property set once when the type is first used. Callers share the same strings, and
 * nothing can reassign them at run time. Callers get plain strings and must build a Uri or image
 * source themselves, because no loading or checking happens here. Most names come in pairs, a
 * plain icon and a _Hover variant, and a caller picks between them by name.
 */
namespace PipeNetworkTools.Graphics
{
	/// <summary>
	/// Static holder of WPF pack URIs for the command icons. Each command normally has a normal and
	/// a _Hover entry. The URIs point into the assembly named "RaldaTia", not into
	/// PipeNetworkTools, so that assembly must be loaded and must embed each file under Resources
	/// with a Resource build action. If it isn't, loading the image fails when it runs, not when it
	/// compiles.
	/// </summary>
	public class Commands
    {
        /// <summary>
        /// Every member is static, so an instance made through this constructor carries no data.
        /// Values are read through the type name, as in Commands.About, and the empty body adds
        /// nothing beyond letting the type be instantiated.
        /// </summary>
        public Commands()
        {
        }
        public static string About { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_About_256x256.png";
        /// <summary>
        /// File names follow Cmd_Name_256x256.png for the plain icon and Cmd_Name_Hover_256x256.png
        /// for its partner. For example, About maps to Cmd_About_256x256.png and About_Hover maps
        /// to Cmd_About_Hover_256x256.png. A new pair should keep both property names and both file
        /// names in step with the embedded files.
        /// </summary>
        public static string About_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_About_Hover_256x256.png";
        public static string AdjustPipeElevations { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AdjustPipeElevations_256x256.png";
        public static string AdjustPipeElevations_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AdjustPipeElevations_Hover_256x256.png";
        /// <summary>
        /// These are properties rather than const fields, so other assemblies read the string at
        /// run time instead of copying it in when they compile. A changed path here therefore
        /// reaches them without recompiling them.
        /// </summary>
        public static string AdjustPipesSurface { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AdjustPipesSurface_256x256.png";
        public static string AdjustPipesSurface_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AdjustPipesSurface_Hover_256x256.png";
        public static string AssignPipeSlopes { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AssignPipeSlopes_256x256.png";
        public static string AssignPipeSlopes_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AssignPipeSlopes_Hover_256x256.png";
        public static string AssignStructureSkips { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AssignStructureSkips_256x256.png";
        public static string AssignStructureSkips_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AssignStructureSkips_Hover_256x256.png";
        /// <summary>
        /// The property name and the file name are spelled the same here, Strucutre included. Only
        /// the file name inside the string has to match the embedded resource. Renaming the
        /// property alone leaves the path unchanged, and renaming the embedded file alone leaves
        /// this string pointing at a name that no longer exists.
        /// </summary>
        public static string AssignStrucutreDrops { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AssignStrucutreDrops_256x256.png";
        public static string AssignStrucutreDrops_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_AssignStrucutreDrops_Hover_256x256.png";
        public static string BorrowLicense { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_BorrowLicense_256x256.png";
        public static string BorrowLicense_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_BorrowLicense_Hover_256x256.png";
        public static string CreateProfilePipes { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_CreateProfilePipes_256x256.png";
        public static string CreateProfilePipes_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_CreateProfilePipes_Hover_256x256.png";
        public static string DaylightPipe { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_DaylightPipe_256x256.png";
        public static string DaylightPipe_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_DaylightPipe_Hover_256x256.png";
        public static string DrawProfileViewParts { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_DrawProfileViewParts_256x256.png";
        public static string DrawProfileViewParts_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_DrawProfileViewParts_Hover_256x256.png";
        public static string ExtendedSettingsManager { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ExtendedSettingsManager_256x256.png";
        public static string ExtendedSettingsManager_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ExtendedSettingsManager_Hover_256x256.png";
        public static string FeatureLineFromPipes { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_FeatureLineFromPipes_256x256.png";
        public static string FeatureLineFromPipes_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_FeatureLineFromPipes_Hover_256x256.png";
        public static string Help { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Help_256x256.png";
        public static string Help_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Help_Hover_256x256.png";
        /// <summary>
        /// Abbreviated names such as LabelPipeElev keep the same short form in both the property
        /// and the file. The file name is still the property name wrapped in Cmd_ and _256x256.png.
        /// </summary>
        public static string LabelPipeElev { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_LabelPipeElev_256x256.png";
        public static string LabelPipeElev_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_LabelPipeElev_Hover_256x256.png";
        public static string LabelProfileViewParts { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_LabelProfileViewParts_256x256.png";
        public static string LabelProfileViewParts_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_LabelProfileViewParts_Hover_256x256.png";
        public static string LoadRibbon { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_LoadRibbon_256x256.png";
        public static string LoadRibbon_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_LoadRibbon_Hover_256x256.png";
        public static string MatchDescriptions { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_MatchDescriptions_256x256.png";
        public static string MatchDescriptions_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_MatchDescriptions_Hover_256x256.png";
        public static string MatchParts { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_MatchParts_256x256.png";
        public static string MatchParts_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_MatchParts_Hover_256x256.png";
        /// <summary>
        /// The two halves of a pair share no field or helper, so changing the plain path does not
        /// change the hover path. When an image file is renamed, both lines need editing together,
        /// or the hover state will point to a file that no longer exists.
        /// </summary>
        public static string MergeNetworks { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_MergeNetworks_256x256.png";
        public static string MergeNetworks_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_MergeNetworks_Hover_256x256.png";
        public static string ModifyDescriptions { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ModifyDescriptions_256x256.png";
        public static string ModifyDescriptions_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ModifyDescriptions_Hover_256x256.png";
        public static string ModifyHydraulic { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ModifyHydraulic_256x256.png";
        public static string ModifyHydraulic_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ModifyHydraulic_Hover_256x256.png";
        public static string ModifyPartReferences { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ModifyPartReferences_256x256.png";
        public static string ModifyPartReferences_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ModifyPartReferences_Hover_256x256.png";
        public static string ModifyPartStyles { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ModifyPartStyles_256x256.png";
        public static string ModifyPartStyles_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ModifyPartStyles_Hover_256x256.png";
        public static string NetworkQuantitiesLabel { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_NetworkQuantitiesLabel_256x256.png";
        public static string NetworkQuantitiesLabel_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_NetworkQuantitiesLabel_Hover_256x256.png";
        /// <summary>
        /// PipeCrossingEditor differs from the pattern in two ways. Its string points to
        /// Cmd_XingLabelMgr_256x256.png rather than to a file named after the property. It also has
        /// no PipeCrossingEditor_Hover entry, so code that wants a hover image for this command has
        /// no property here to read.
        /// </summary>
        public static string PipeCrossingEditor { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_XingLabelMgr_256x256.png";
        /// <summary>
        /// The PipeCrossingLabelManager pair names its own files, distinct from the one
        /// PipeCrossingEditor points to. The two properties do not share an image path, even though
        /// both names concern crossing labels.
        /// </summary>
        public static string PipeCrossingLabelManager { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeCrossingLabelManager_256x256.png";
        public static string PipeCrossingLabelManager_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeCrossingLabelManager_Hover_256x256.png";
        /// <summary>
        /// PipeCrossingLabel is a prefix of PipeCrossingLabelManager, but each has its own pair of
        /// files. A lookup by name must match the whole property name, not its start, to get the
        /// right icon.
        /// </summary>
        public static string PipeCrossingLabel { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeCrossingLabel_256x256.png";
        public static string PipeCrossingLabel_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeCrossingLabel_Hover_256x256.png";
        public static string PipeCrossingTableUpdate { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeCrossingTableUpdate_256x256.png";
        public static string PipeCrossingTableUpdate_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeCrossingTableUpdate_Hover_256x256.png";
        /// <summary>
        /// PipeCrossingTable and PipeCrossingTableUpdate share a prefix but point to separate
        /// files. The longer name is not derived from the shorter one, so each pair must be kept up
        /// to date on its own.
        /// </summary>
        public static string PipeCrossingTable { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeCrossingTable_256x256.png";
        public static string PipeCrossingTable_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeCrossingTable_Hover_256x256.png";
        public static string PipeDepthFromRim { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeDepthFromRim_256x256.png";
        public static string PipeDepthFromRim_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeDepthFromRim_Hover_256x256.png";
        public static string PipeSlopeMultiple { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeSlopeMultiple_256x256.png";
        public static string PipeSlopeMultiple_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeSlopeMultiple_Hover_256x256.png";
        public static string PipeSlopeSingle { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeSlopeSingle_256x256.png";
        public static string PipeSlopeSingle_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_PipeSlopeSingle_Hover_256x256.png";
        public static string RaiseLowerPipes { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RaiseLowerPipes_256x256.png";
        public static string RaiseLowerPipes_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RaiseLowerPipes_Hover_256x256.png";
        public static string RemoveCrossingLink { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RemoveCrossingLink_256x256.png";
        public static string RemoveCrossingLink_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RemoveCrossingLink_Hover_256x256.png";
        public static string RemovePipeCrossings { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RemovePipeCrossings_256x256.png";
        public static string RemovePipeCrossings_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RemovePipeCrossings_Hover_256x256.png";
        public static string RemoveServiceLink { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RemoveServiceLink_256x256.png";
        public static string RemoveServiceLink_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RemoveServiceLink_Hover_256x256.png";
        public static string RenameParts { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RenameParts_256x256.png";
        public static string RenameParts_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_RenameParts_Hover_256x256.png";
        public static string ResetPalette { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ResetPalette_256x256.png";
        public static string ResetPalette_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ResetPalette_Hover_256x256.png";
        public static string Selections { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Selections_256x256.png";
        public static string Selections_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Selections_Hover_256x256.png";
        public static string ServiceConnectionManager { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ServiceConnectionManager_256x256.png";
        public static string ServiceConnectionManager_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ServiceConnectionManager_Hover_256x256.png";
        /// <summary>
        /// ServiceConnectionTable reads the Cmd_CreateServiceTable files, so here the file name
        /// cannot be worked out from the property name. Searching the resources for
        /// ServiceConnectionTable finds no match, and the string is the only link between the two.
        /// </summary>
        public static string ServiceConnectionTable { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_CreateServiceTable_256x256.png";
        public static string ServiceConnectionTable_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_CreateServiceTable_Hover_256x256.png";
        public static string SetRimElev { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SetRimElev_256x256.png";
        public static string SetRimElev_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SetRimElev_Hover_256x256.png";
        public static string SetServiceConnections { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SetServiceConnections_256x256.png";
        public static string SetServiceConnections_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SetServiceConnections_Hover_256x256.png";
        public static string SetSumpDepths { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SetSumpDepths_256x256.png";
        public static string SetSumpDepths_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SetSumpDepths_Hover_256x256.png";
        /// <summary>
        /// Settings and ExtendedSettingsManager name different files. Swapping one string for the
        /// other would still compile and load, but would show the other command's icon.
        /// </summary>
        public static string Settings { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Settings_256x256.png";
        public static string Settings_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Settings_Hover_256x256.png";
        public static string StructureDetail { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_StructureDetail_256x256.png";
        public static string StructureDetail_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_StructureDetail_Hover_256x256.png";
        public static string StructureRing { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_StructureRing_256x256.png";
        public static string StructureRing_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_StructureRing_Hover_256x256.png";
        /// <summary>
        /// Declaration order carries no meaning, because each value is reached by its own name. A
        /// new entry can therefore go anywhere in the list without affecting the others.
        /// </summary>
        public static string SplitMultipleNetwork { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SplitMultipleNetwork_256x256.png";
        public static string SplitMultipleNetwork_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SplitMultipleNetwork_Hover_256x256.png";
        public static string SplitPipe { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SplitPipe_256x256.png";
        public static string SplitPipe_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SplitPipe_Hover_256x256.png";
        public static string Support { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Support_256x256.png";
        public static string Support_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Support_Hover_256x256.png";
        public static string SwapMultipleParts { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SwapMultipleParts_256x256.png";
        public static string SwapMultipleParts_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SwapMultipleParts_Hover_256x256.png";
        public static string SwitchCoordinates { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SwitchCoordinates_256x256.png";
        public static string SwitchCoordinates_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_SwitchCoordinates_Hover_256x256.png";
        /// <summary>
        /// Like every entry here, the ToggleCommandUpdates strings are literals, and the compiler
        /// cannot check them against the embedded files. A wrong name only shows up when a caller
        /// tries to load the image.
        /// </summary>
        public static string ToggleCommandUpdates { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ToggleCommandUpdates_256x256.png";
        public static string ToggleCommandUpdates_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_ToggleCommandUpdates_Hover_256x256.png";
        public static string UpdateCrossings { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_UpdateCrossings_256x256.png";
        public static string UpdateCrossings_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_UpdateCrossings_Hover_256x256.png";
        public static string UpdateServiceConnections { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_UpdateServiceConnections_256x256.png";
        public static string UpdateServiceConnections_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_UpdateServiceConnections_Hover_256x256.png";
        /// <summary>
        /// Updates differs from the UpdateCrossings and UpdateServiceConnections entries only by
        /// its file name. Exchanging two of these strings would swap the icons shown without any
        /// compile error, so edits near these names need a check against the images.
        /// </summary>
        public static string Updates { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Updates_256x256.png";
        public static string Updates_Hover { get; } = @"pack://application:,,,/RaldaTia;component/Resources/Cmd_Updates_Hover_256x256.png";
    }
}
