namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for the elevation analysis data information of the triangulated surface.
    /// </summary>
    public interface ISurfaceAnalysisElevationData : ISurfaceAnalysisData
    {
        /// <summary>
        /// Gets or sets the minimum elevation (altitude) value.
        /// </summary>
        double MinimumElevation { get; set; }

        /// <summary>
        /// Gets or sets the maximum elevation (altitude) value.
        /// </summary>
        double MaximumElevation { get; set; }

        /// <summary>
        /// Gets or sets the color scheme of the analysis.
        /// </summary>
        object ColorScheme { get; set; }
    }
}
