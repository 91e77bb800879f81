namespace IxdaNo
{
    /// <summary>
    /// One license in use: who has it, on which machine, from which server and since when.
    /// </summary>
    public class LicenseData
    {
        public string UserName { get; set; }
        public string HostName { get; set; }
        public string MachineName { get; set; }
        public string Version { get; set; }
        public string ServerName { get; set; }
        public string ServerPort { get; set; }
        public string ServerAddress { get; set; }
        public string StartDate { get; set; }
        public string StartTime { get; set; }
    }
}
