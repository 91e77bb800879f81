namespace SCSettings.Enums
{
    /// <summary>
    /// Enumerates the available service connection part types
    /// </summary>
    public enum ServiceConnectionPartType
    {
        /// <summary>
        /// SettingsPart defaults to StructureIntermediate, not to this first value.
        /// </summary>
        StructureStart,

        StructureIntermediate,

        StructureEnd,

        Pipe,

        Start = StructureStart, Main = StructureStart, Intermediate = StructureIntermediate,
        Center = StructureIntermediate, End = StructureEnd
    }
}
