namespace SCSettings.Enums
{
    /// <summary>
    /// Enumerates the available Branch (Alignment & Offset) link types
    /// </summary>
    public enum BranchLinkType
    {
        None,
        LateralNetwork,
        Polyline,
        Alignment
    }
}
