namespace Pipe_Network_Structure_Report_Settings
{
    /// <summary>
    /// A layer kept by name and handle, since an ObjectId is only valid for one session.
    /// </summary>
    public class SettingsSRLayer : SettingsSRBase
    {
        public string Name { get; set; } = string.Empty;
        public string Handle { get; set; } = string.Empty;
    }
}
