namespace SCSettings.Enums
{
    public enum EndStructureElevationMode
    {
        Slope,
        Cover,
        Elevation,
        AutodeskConnectionPoint,
        NearestStructure
    }
}
