namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for the Surface Slope Label object
    /// </summary>
    public interface ISurfaceSlopeLabel : ISurfaceLabel
    {
        /// <summary>
        /// Gets or sets the owner of the label.
        /// </summary>
        ISurface Owner { get; set; }

        /// <summary>
        /// Gets or sets the location of the first point.
        /// </summary>
        IPoint Location1 { get; set; }

        /// <summary>
        /// Gets or sets the location of the second point.
        /// </summary>
        IPoint Location2 { get; set; }
    }
}
