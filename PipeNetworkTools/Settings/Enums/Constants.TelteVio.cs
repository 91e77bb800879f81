/*
 * Defines string constants used as collection keys and the small enums that select options: yes or
 * no, selection scope, part description, settings kind and slope format.
 */
namespace Settings.Enums
{
    #region Enums

    public static class CollectionKeys
    {
        public const string MelmevexRootKey = "Melmevex_Apps";
        public const string SurfaceToolsKey = "Melmevex_SurfaceTools";
        public const string SurfaceStatisticsLabelKey = "Melmevex_SurfStatLabels";
        public const string ExtendedFeatureLineOffsetsKey = "Melmevex_ExtendedFLOffsets";
        public const string PipeNetworkToolsKey = "Melmevex_PipeNetworkTools";
        public const string PipeCrossingLabelsKey = "Melmevex_PipeCrossingLabels";
        public const string PipeCrossingLabelStylesKey = "Melmevex_PipeCrossingLabelStyles";
        public const string PipeCrossingLabelExpressionsKey = "Melmevex_PipeCrossingLabelExpressions";
        public const string PipeCrossingTableStylesKey = "Melmevex_PipeCrossingTableStyles";
        public const string PipeCrossingTablesKey = "Melmevex_PipeCrossingTables";
        /// <summary>
        /// Unlike the other keys, this value has no underscore after the shared prefix. Keep each
        /// value exactly as it is, since a changed string is a different key.
        /// </summary>
        public const string PipeCrossingsKey = "MelmevexCrossings";
    }

    #region Other

    public enum YesNo
    {
        Yes,
        No
    }

    public enum SelectionMode
    {
        Settings,
        Network,
        Multiple,
        Path,
        All,
        Alignment,
        Default,
        NA,
        AllPartsInNetwork,
        AllNetworks
    }

    public enum PartDescriptionMode
    {
        PartNameDescription = 0,
        Description = 1,
        /// <summary>
        /// DescriptionOnly and DescriptionAndSize are aliases that share the values 0 and 1 with
        /// the two members above, so this enum has only three distinct values. ToString, parsing
        /// and switch statements cannot tell an alias from its partner, and a switch may list only
        /// one name of each pair.
        /// </summary>
        DescriptionOnly = PartNameDescription,
        DescriptionAndSize = Description,
        All = 2
    }
    public enum SettingsTypes
    {
        SettingsStartup,
        SettingsGlobals,
        SettingsPNTStartup,
        SettingsGeneral
    }

    #endregion

    public enum SlopeMode
    {
        /// <summary>
        /// The values are pinned explicitly from 0 to 8, so adding or reordering members does not
        /// shift the number of an existing one.
        /// </summary>
        Decimal = 0,
        Percentage = 1,
        PerMille = 2,
        Percent = 3,
        VerticalPerUnitLength = 4,
        Traditional = 5,
        GradeTopToTop = 6,
        KeepExisting = 7,
        Change = 8
    }
    #endregion
}
