using LorroRen.Interfaces.Styles;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for the Surface Elevation Label object
    /// </summary>
    public interface ISurfaceElevationLabel : ISurfaceLabel
    {
        /// <summary>
        /// Gets or sets the owner of the label.
        /// </summary>
        ISurface Owner { get; set; }

        /// <summary>
        /// Gets or sets the marker style.
        /// </summary>
        IMarkerStyle MarkerStyle { get; set; }

        /// <summary>
        /// Gets or sets the marker rotation.
        /// </summary>
        double MarkerRotation { get; set; }

        /// <summary>
        /// Gets or sets the insertion location.
        /// </summary>
        IPoint Location { get; set; }
    }
}
