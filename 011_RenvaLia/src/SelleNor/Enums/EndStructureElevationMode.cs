namespace SelleNor.Enums;

public enum EndStructureElevationMode
{
    /// <summary>
    /// Same names as ElevationCalculationMode, but here Cover is 1 and Elevation is 2.
    /// </summary>
    Slope,
    Cover,
    Elevation,
    AutodeskConnectionPoint,
    NearestStructure
}
