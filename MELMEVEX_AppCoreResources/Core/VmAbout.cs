namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// Data of the about box (<see cref="UI.Dlg_About"/>).
    /// </summary>
    public class VmAbout
    {
        public VmAbout(SoftwareDefinition software)
        {
            Software = software;
        }

        public SoftwareDefinition Software { get; }

        public string VersionText => "Version " + Software?.CurrentVersion;
    }
}
