namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for the user contour analysis data information of the triangulated surface.
    /// </summary>
    public interface ISurfaceAnalysisUserContourData : ISurfaceAnalysisData
    {
        /// <summary>
        /// Gets or sets the elevation of the user contour.
        /// </summary>
        double Elevation { get; set; }

        /// <summary>
        /// Gets or sets the color of the user contour.
        /// </summary>
        object Color { get; set; }

        /// <summary>
        /// Gets or sets the objectID for the linetype of the user contour.
        /// </summary>
        object LineTypeId { get; set; }

        /// <summary>
        /// Gets or sets the lineweight of the user contour.
        /// </summary>
        int LineWeight { get; set; }
    }
}
