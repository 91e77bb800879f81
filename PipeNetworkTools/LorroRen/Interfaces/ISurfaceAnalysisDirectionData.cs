namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for the direction analysis data information of the triangulated surface.
    /// </summary>
    public interface ISurfaceAnalysisDirectionData : ISurfaceAnalysisData
    {
        /// <summary>
        /// Gets or sets the minimum direction value.
        /// </summary>
        double MinimumDirection { get; set; }

        /// <summary>
        /// Gets or sets the maximum direction value.
        /// </summary>
        double MaximumDirection { get; set; }

        /// <summary>
        /// Gets or sets the color scheme of the analysis.
        /// </summary>
        object ColorScheme { get; set; }
    }
}
