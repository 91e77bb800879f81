namespace Pipe_Network_Structure_Report_Settings
{
    /// <summary>
    /// A layout kept by name and handle, since an ObjectId is only valid for one session.
    /// </summary>
    public class SettingsSRLayoutTab : SettingsSRBase
    {
        public string Name { get; set; } = string.Empty;
        public string Handle { get; set; } = string.Empty;
    }
}
