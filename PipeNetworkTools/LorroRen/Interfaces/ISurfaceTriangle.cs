namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for a Triangle in a Surface
    /// </summary>
    public interface ISurfaceTriangle
    {
        /// <summary>
        /// Gets the slope or grade in degrees for the current triangle
        /// </summary>
        /// <param name="up">Whether the triangle should slope up</param>
        double GetSlopeAngle(bool up);

        /// <summary>
        /// Returns the intersection between the plane of the current triangle and the line in space
        /// </summary>
        /// <param name="point1">The first point of the line</param>
        /// <param name="point2">The second point of the line</param>
        IPoint GetIntersectionAlongLine(IPoint point1, IPoint point2);

        /// <summary>
        /// Gets the center point of the current triangle
        /// </summary>
        IPoint CenterPoint { get; }

        /// <summary>
        /// Gets the triangle neighboring the current triangle along a given IPoint
        /// </summary>
        /// <param name="point">The triangle's point for which to find the neighboring triangle</param>
        ISurfaceTriangle GetNeighboringTriangle(IPoint point);

        /// <summary>
        /// Gets the maximum length between the points of this triangle
        /// </summary>
        double MaximumLength { get; }
    }
}
