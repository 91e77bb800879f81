namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for the slope arrow analysis data information of the triangulated surface.
    /// </summary>
    public interface ISurfaceAnalysisSlopeArrowData : ISurfaceAnalysisData
    {
        /// <summary>
        /// Gets or sets the maximum slope value.
        /// </summary>
        double MaximumSlope { get; set; }

        /// <summary>
        /// Gets or sets the minimum slope value.
        /// </summary>
        double MinimumSlope { get; set; }

        /// <summary>
        /// Gets or sets the color scheme of the analysis.
        /// </summary>
        object ColorScheme { get; set; }
    }
}
