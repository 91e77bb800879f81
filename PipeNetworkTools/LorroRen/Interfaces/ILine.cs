namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface that defines a Line object
    /// </summary>
    public interface ILine : IEntity
    {
        /// <summary>
        /// Gets or sets the starting location of the line.
        /// </summary>
        IPoint StartPoint { get; set; }

        /// <summary>
        /// Gets or sets the ending location of the line.
        /// </summary>
        IPoint EndPoint { get; set; }

        /// <summary>
        /// Gets the length of the line.
        /// </summary>
        double Length { get; }

        /// <summary>
        /// Gets the angle of the line in radians.
        /// </summary>
        double Angle { get; }

        /// <summary>
        /// Gets or sets the color of the line.
        /// </summary>
        object Color { get; set; }
    }
}
