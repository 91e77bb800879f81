namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for the watershed analysis data information of the triangulated surface.
    /// </summary>
    public interface ISurfaceAnalysisWatershedData : ISurfaceAnalysisData
    {
        /// <summary>
        /// Gets or sets the area color.
        /// </summary>
        object AreaColor { get; set; }

        /// <summary>
        /// Gets or sets the area hatch pattern name.
        /// </summary>
        object AreaHatchPatternName { get; set; }

        /// <summary>
        /// Gets the area identifier.
        /// </summary>
        object AreaId { get; }

        /// <summary>
        /// Gets or sets the description of the watershed.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets the parent drainage area or outfall.
        /// </summary>
        object DrainsInto { get; }

        /// <summary>
        /// Gets or sets the watershed segment color.
        /// </summary>
        object SegmentColor { get; set; }

        /// <summary>
        /// Gets or sets the watershed segment line type.
        /// </summary>
        object SegmentLineTypeId { get; set; }

        /// <summary>
        /// Gets or sets the watershed segment line weight.
        /// </summary>
        object SegmentLineWeight { get; set; }

        /// <summary>
        /// Gets the watershed type.
        /// </summary>
        object WatershedType { get; }

        /// <summary>
        /// Gets or sets a value indicating if the analysis is to be shown in the drawing.
        /// </summary>
        bool Visible { get; set; }
    }
}
