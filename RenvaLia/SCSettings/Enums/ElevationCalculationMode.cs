/*
 * Names six elevation calculation choices, numbered 0 to 5 in declaration order.
 */
namespace SCSettings.Enums
{
    public enum ElevationCalculationMode
    {
        Slope,

        Elevation,

        Cover,

        AutodeskConnectionPoint,

        NearestStructure,

        MainPipeCenterElevation,
    }
}
