namespace Pipe_Network_Structure_Report_Settings
{
    /// <summary>
    /// The sheet set the report layouts go to, found again by Name, and the subset within it.
    /// </summary>
    public class SettingsSRSheetSet : SettingsSRBase
    {
        public string Name { get; set; } = string.Empty;
        public string FullPath { get; set; } = string.Empty;
        public SettingsSRSubSet SubSet { get; set; }
    }
}
