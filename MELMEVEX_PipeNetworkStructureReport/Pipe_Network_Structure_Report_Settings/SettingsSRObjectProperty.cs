namespace Pipe_Network_Structure_Report_Settings
{
    /// <summary>
    /// The object property an attribute or dynamic property is filled from; Name and ObjectType
    /// pick it out again when the settings are applied.
    /// </summary>
    public class SettingsSRObjectProperty : SettingsSRBase
    {
        public string Name { get; set; } = string.Empty;
        public ObjectType ObjectType { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        public string PropertyName { get; set; } = string.Empty;
    }
}
