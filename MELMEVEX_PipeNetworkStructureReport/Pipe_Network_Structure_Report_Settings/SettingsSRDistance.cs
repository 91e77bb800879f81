namespace Pipe_Network_Structure_Report_Settings
{
    /// <summary>
    /// The values of the distance dialog: its title, message and the distance entered.
    /// </summary>
    public class SettingsSRDistance : SettingsSRBase
    {
        public string Title { get; set; } = string.Empty;
        public double Distance { get; set; }
        public string Message { get; set; } = string.Empty;
    }
}
