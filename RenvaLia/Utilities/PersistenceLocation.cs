namespace RenvaLia.Utilities;

/// <summary>
/// Defines where a setting should be persisted
/// </summary>
public enum PersistenceLocation
{
    /// <summary>
    /// Persist to both drawing and registry
    /// </summary>
    BothDrawingAndRegistry,

    /// <summary>
    /// Persist only to the current drawing
    /// </summary>
    DrawingOnly,

    /// <summary>
    /// Persist only to the registry (user settings)
    /// </summary>
    RegistryOnly,

    /// <summary>
    /// Persist only to the current profile (settings specific to current profile)
    /// </summary>
    CurrentProfileOnly,

    /// <summary>
    /// Do not persist the setting
    /// </summary>
    DoNotSave
}
