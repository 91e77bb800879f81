using LorroRen.Enums;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface for the Surface Analysis (backward compatibility) information of the triangulated surface.
    /// </summary>
    public interface ISurfaceAnalysis
    {
        /// <summary>
        /// Gets or sets the list of user contours.
        /// </summary>
        List<ISurfaceAnalysisUserContourData> UserContours { get; set; }

        /// <summary>
        /// Creates the user contours.
        /// </summary>
        /// <param name="min">The minimum contour elevation.</param>
        /// <param name="max">The maximum contour elevation.</param>
        /// <param name="increment">The contour elevation increment.</param>
        /// <param name="color">The contour color.</param>
        /// <param name="linetypeId">The contour line type identifier.</param>
        /// <param name="lineWeight">The contour line weight.</param>
        List<ISurfaceAnalysisUserContourData> CreateUserContours(double min, double max, double increment, object color, object linetypeId, int lineWeight);

        /// <summary>
        /// Gets or sets the list of contour analysis.
        /// </summary>
        List<ISurfaceAnalysisContourData> SurfaceAnalysisContourData { get; set; }

        /// <summary>
        /// Gets or sets the list of direction analysis.
        /// </summary>
        List<ISurfaceAnalysisDirectionData> SurfaceAnalysisDirectionData { get; set; }

        /// <summary>
        /// Gets or sets the list of elevation analysis.
        /// </summary>
        List<ISurfaceAnalysisElevationData> SurfaceAnalysisElevationData { get; set; }

        /// <summary>
        /// Gets or sets the list of slope arrow analysis.
        /// </summary>
        List<ISurfaceAnalysisSlopeArrowData> SurfaceAnalysisSlopeArrowData { get; set; }

        /// <summary>
        /// Gets or sets the list of slope analysis.
        /// </summary>
        List<ISurfaceAnalysisSlopeData> SurfaceAnalysisSlopeData { get; set; }

        /// <summary>
        /// Gets the list of watershed analysis.
        /// </summary>
        List<ISurfaceAnalysisWatershedData> SurfaceAnalysisWatershedData { get; }

        /// <summary>
        /// Gets the surface analysis collection by analysis type.
        /// </summary>
        /// <param name="type">The analysis type.</param>
        List<ISurfaceAnalysisData> GetAnalysisByType(SurfaceAnalysisType type);

        /// <summary>
        /// Determines whether the specified analysis type has defined analysis data.
        /// </summary>
        /// <param name="type">The analysis type.</param>
        bool HasAnalysis(SurfaceAnalysisType type);

        /// <summary>
        /// Clears the analysis by type.
        /// </summary>
        /// <param name="type">The analysis type.</param>
        void ClearData(SurfaceAnalysisType type);
    }
}
