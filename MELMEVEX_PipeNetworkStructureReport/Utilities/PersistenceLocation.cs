#nullable disable
namespace PipeNetworkStructureReport.Utilities
{
    /// <summary>
    /// Values are sequential from 0, so inserting a member shifts every later value and changes how
    /// saved numbers are read back.
    /// </summary>
    public enum PersistenceLocation
    {
        /// <summary>
        /// Save multiple options to both Registry Hive and DWG
        /// </summary>
        BothDrawingAndRegistry = 0,

        /// <summary>
        /// Save single option to current profile (drawing) only
        /// </summary>
        DrawingOnly,

        /// <summary>
        /// Save multiple options to Registry Hive only
        /// </summary>
        RegistryOnly,

        /// <summary>
        /// Save multiple options to current profile's (drawing)
        /// Civil 3D's XML based cache ONLY (primarily used for
        /// saving options of OEM toolsets)
        /// </summary>
        CurrentProfileOnly,

        /// <summary>
        /// Reserved for internal workflows, do NOT save value to any drawing
        /// or to Registry.  This option is available for cosmetic settings
        /// such as last say UI window locations, etc.
        /// </summary>
        DoNotSave
    }
}
