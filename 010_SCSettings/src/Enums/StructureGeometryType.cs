namespace SCSettings.Enums
{
    public enum StructureGeometryType
    {
        /// <summary>
        /// Values are stored by name in XML, so renaming one breaks saved files while reordering
        /// does not.
        /// </summary>
        AngleAndDeltaX,
        AngleAndDeltaY,
        AngleAndDistance,
        DeltaXAndDeltaY,
        SlopeAndDeltaX,
        SlopeAndDeltaY,
        SlopeToSurface,
        Intersection
    }
}
