namespace SelleNor.Enums;

/// <summary>
/// Eight structure geometry choices; AngleAndDeltaX is zero and so is the default value.
/// </summary>
public enum StructureGeometryType
{
    AngleAndDeltaX,
    AngleAndDeltaY,
    AngleAndDistance,
    DeltaXAndDeltaY,
    SlopeAndDeltaX,
    SlopeAndDeltaY,
    SlopeToSurface,
    Intersection
}
