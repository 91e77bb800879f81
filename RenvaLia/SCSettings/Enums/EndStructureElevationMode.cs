/*
 * Lists elevation choices. Five base names take 0 to 4, and the later names alias those values,
 * except two that add 5 and 6.
 */
namespace SCSettings.Enums
{
    public enum EndStructureElevationMode
    {
        Slope,
        Cover,
        Elevation,
        AutodeskConnectionPoint,
        NearestStructure,
        SlopePercentage = Slope,
        MinStructureCover = Cover,
        Surface_Cover = Cover,
        ElevationPoint = Elevation,
        ExistingStructure = NearestStructure,
        InvertOfMainPipe_Cover = 5,
        OtherStructure_Cover = 6
    }
}
