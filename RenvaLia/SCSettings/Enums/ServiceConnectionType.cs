/*
 * Template kinds; the uppercase and longer names alias Slope, Elevation and Custom, and
 * InvalidService takes its own value 4.
 */
namespace SCSettings.Enums
{
    public enum ServiceConnectionType
    {
        None,

        Slope,

        Elevation,

        Custom,

        SLOPE = Slope, ELEVATION = Elevation, ElevationPipe = Elevation, CUSTOM = Custom, CustomProfile = Custom,

        InvalidService = 4
    }
}
