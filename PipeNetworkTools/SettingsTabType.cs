namespace PipeNetworkTools
{
    /// <summary>
    /// Settings tab that the selection prompt's settings option opens (SelectionHelperData.settingsTab).
    /// </summary>
    public enum SettingsTabType
    {
        FeatureLineFromPipes
    }
}
