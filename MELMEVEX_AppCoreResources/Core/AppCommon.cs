namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// What a product shares with the common screens (about, settings, updates): its description.
    /// </summary>
    public class AppCommon
    {
        public SoftwareDefinition software;
    }
}
