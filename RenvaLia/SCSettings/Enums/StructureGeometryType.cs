/*
 * Ways to place a structure; the underscored names alias the first eight values 0 to 7, while
 * Normal restarts at 8, so Normal through StaElevPoint take 8 to 15.
 */
namespace SCSettings.Enums
{
    public enum StructureGeometryType
    {
        AngleAndDeltaX,
        AngleAndDeltaY,
        AngleAndDistance,
        DeltaXAndDeltaY,
        SlopeAndDeltaX,
        SlopeAndDeltaY,
        SlopeToSurface,
        Intersection,
        Deflection_Angle_Distance = AngleAndDeltaX, Deflection_Angle_DeltaY = AngleAndDeltaY,
        Distance_Angle_Deflection = AngleAndDistance, Deltas = DeltaXAndDeltaY, DeltaX_Slope = SlopeAndDeltaX,
        DeltaY_Slope = SlopeAndDeltaY, Slope_To_Surface = SlopeToSurface,
        Normal = 8, Line, HorizontalAngle, VerticalHorizontalAngle, IncrementalLine, AbsoluteLine, Surface, StaElevPoint
    }
}
