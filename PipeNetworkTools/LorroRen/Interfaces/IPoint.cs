namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Point object interface
    /// </summary>
    public interface IPoint
    {
        /// <summary>
        /// Gets a value indicating whether the point has Z coordinate
        /// </summary>
        bool Is3d { get;}

        /// <summary>
        /// Gets or sets the X coordinate of the point.
        /// </summary>
        double X { get; set; }

        /// <summary>
        /// Gets or sets the Y coordinate of the point.
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// Gets or sets the Z coordinate of the point.
        /// </summary>
        double Z { get; set; }

        /// <summary>
        /// Gets the grade between the point and another specified point.
        /// </summary>
        /// <param name="otherPoint">The other point to test.</param>
        double GetGradeToPoint(IPoint otherPoint);

        /// <summary>
        /// Gets the distance between a point and another point.
        /// </summary>
        /// <param name="otherPoint">The other point to test.</param>
        /// <param name="horizontal">Whether to use 3d coordinates</param>
        double GetDistanceToPoint(IPoint otherPoint, bool horizontal = false);
    }
}
