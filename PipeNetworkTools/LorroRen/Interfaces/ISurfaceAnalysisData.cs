using LorroRen.Enums;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for the surface analysis data information of the triangulated surface.
    /// </summary>
    public interface ISurfaceAnalysisData
    {
        /// <summary>
        /// Gets the surface analysis type.
        /// </summary>
        SurfaceAnalysisType Type { get; }
    }
}
