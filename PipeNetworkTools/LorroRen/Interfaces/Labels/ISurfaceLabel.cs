namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for the Surface Label object
    /// </summary>
    public interface ISurfaceLabel : ILabelBase
    {
        /// <summary>
        /// Creates the label instance from the attached style information
        /// </summary>
        /// <param name="ownerSurface">The surface owner of the label</param>
        bool Create(ISurface ownerSurface);
    }
}
