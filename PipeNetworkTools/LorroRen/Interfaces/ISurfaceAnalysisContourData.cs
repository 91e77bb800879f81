using LorroRen.Enums;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for the contour analysis data information of the triangulated surface.
    /// </summary>
    public interface ISurfaceAnalysisContourData : ISurfaceAnalysisData
    {
        /// <summary>
        /// Gets or sets the minimum elevation for the color scheme, applied to the graph.
        /// </summary>
        double MinimumElevation { get; set; }

        /// <summary>
        /// Gets or sets the maximum elevation for the color scheme, applied to the graph.
        /// </summary>
        double MaximumElevation { get; set; }

        /// <summary>
        /// Gets or sets the color of the contour when drawn.
        /// </summary>
        object ColorValue { get; set; }

        /// <summary>
        /// Gets or sets the color of the major contour.
        /// </summary>
        object MajorColor { get; set; }

        /// <summary>
        /// Gets or sets the color of the minor contour.
        /// </summary>
        object MinorColor { get; set; }

        /// <summary>
        /// Gets or sets the linetype of the major contour.
        /// </summary>
        object MajorLinetype { get; set; }

        /// <summary>
        /// Gets or sets the linetype of the minor contour.
        /// </summary>
        object MinorLinetype { get; set; }

        /// <summary>
        /// Gets or sets the lineweight of the major contour.
        /// </summary>
        object MajorLineWeight { get; set; }

        /// <summary>
        /// Gets or sets the lineweight of the minor contour.
        /// </summary>
        object MinorLineWeight { get; set; }
    }
}
