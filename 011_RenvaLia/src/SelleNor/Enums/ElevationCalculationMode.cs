/*
 * Declares five elevation calculation modes, numbered from zero with Slope first.
 */
namespace SelleNor.Enums;

public enum ElevationCalculationMode
{
    Slope,
    Elevation,
    Cover,
    AutodeskConnectionPoint,
    NearestStructure
}
