using LorroRen.Enums;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using System.Collections.Generic;
using System.Linq;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Surface object interface
    /// </summary>
    public interface ISurface : ICivilEntity, IDataShortcut
    {
        /// <summary>
        /// Gets the surface type.
        /// </summary>
        SurfaceType Type { get; }

        /// <summary>
        /// Gets or sets the style of the surface.
        /// </summary>
        ISurfaceStyle Style { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that the Rebuild Automatic flag is enabled.
        /// </summary>
        bool RebuildAutomatic { get; set; }

        /// <summary>
        /// Gets the list of contour label groups associated with the surface.
        /// </summary>
        List<ISurfaceContourLabelGroup> ContourLabelGroups { get; }

        /// <summary>
        /// Gets the list of elevation labels associated with the surface.
        /// </summary>
        List<ISurfaceElevationLabel> ElevationLabels { get; }

        /// <summary>
        /// Gets the list of slope labels associated with the surface.
        /// </summary>
        List<ISurfaceSlopeLabel> SlopeLabels { get; }

        /// <summary>
        /// Adds contour data to the existing surface
        /// </summary>
        /// <param name="contours">The polylines which contain the contour data of the surface</param>
        /// <param name="midOrdinate">The maximum distance at which arcs are approximated by segments</param>
        /// <param name="maxDistance">The maximum permissible distance between two adjacent points on the same contour line</param>
        /// <param name="weedDistance">The maximum permissible distance between two intermediate points (of surface vertices) on the same contour line</param>
        /// <param name="weedAngle">The maximum permissible angular change between successive segments on a contour line</param>
        void AddContours(List<IPolyline> contours, double midOrdinate = 0.1, double maxDistance = 10.0, double weedDistance = 5.0, double weedAngle = 4.0);

        /// <summary>
        /// Adds boundary data to the existing surface
        /// </summary>
        /// <param name="boundary">The polyline which contains the boundary data of the surface</param>
        /// <param name="boundaryType">The type of boundary to insert this boundary as</param>
        /// <param name="midOrdinate">The maximum distance at which arcs are approximated by segments</param>
        void AddBoundary(IPolyline boundary, SurfaceBoundaryType boundaryType, double midOrdinate = 0.1);

        /// <summary>
        /// Adds boundary data to the existing surface
        /// </summary>
        /// <param name="boundaries">The polylines which contain the boundary data of the surface</param>
        /// <param name="boundaryType">The types of boundaries to insert these boundaries as</param>
        /// <param name="midOrdinate">The maximum distance at which arcs are approximated by segments</param>
        void AddBoundaries(List<IPolyline> boundaries, SurfaceBoundaryType boundaryType, double midOrdinate = 0.1);

        /// <summary>
        /// Copies and pastes another surface into the current surface.
        /// </summary>
        /// <param name="surface">The surface to paste</param>
        void PasteSurface(ISurface surface);

        /// <summary>
        /// Gets the minimum elevation of the surface
        /// </summary>
        double MinElevation { get; }

        /// <summary>
        /// Gets the maximum elevation of the surface
        /// </summary>
        double MaxElevation { get; }

        /// <summary>
        /// Gets the current revision number of the surface
        /// </summary>
        int RevisionNumber { get; }

        /// <summary>
        /// Gets the number of points in the surface
        /// </summary>
        int NumberOfPoints { get; }

        /// <summary>
        /// Gets the minimum X coordinate of the surface
        /// </summary>
        double MinXCoordinate { get; }

        /// <summary>
        /// Gets the maximum X coordinate of the surface
        /// </summary>
        double MaxXCoordinate { get; }

        /// <summary>
        /// Gets the minimum Y coordinate of the surface
        /// </summary>
        double MinYCoordinate { get; }

        /// <summary>
        /// Gets the maximum Y coordinate of the surface
        /// </summary>
        double MaxYCoordinate { get; }

        /// <summary>
        /// Gets the mean elevation of the surface
        /// </summary>
        double MeanElevation { get; }

        /// <summary>
        /// Gets the number of triangles in the surface
        /// </summary>
        int NumberOfTriangles { get; }

        /// <summary>
        /// Gets the maximum triangle area
        /// </summary>
        double MaxTriangleArea { get; }

        /// <summary>
        /// Gets the minimum triangle area
        /// </summary>
        double MinTriangleArea { get; }

        /// <summary>
        /// Gets the maximum triangle length
        /// </summary>
        double MaxTriangleLength { get; }

        /// <summary>
        /// Gets the minimum triangle length
        /// </summary>
        double MinTriangleLength { get; }

        /// <summary>
        /// Gets the 2D surface area
        /// </summary>
        double SurfaceArea2D { get; }

        /// <summary>
        /// Gets the 3D surface area
        /// </summary>
        double SurfaceArea3D { get; }

        /// <summary>
        /// Gets the minimum grade/slope of the entire surface
        /// </summary>
        double MinGradeSlope { get; }

        /// <summary>
        /// Gets the maximum grade/slope of the entire surface
        /// </summary>
        double MaxGradeSlope { get; }

        /// <summary>
        /// Gets the mean grade/slope of the entire surface
        /// </summary>
        double MeanGradeSlope { get; }

        /// <summary>
        /// Gets the orientation of the surface expressed as a clockwise angle from North
        /// </summary>
        double Orientation { get; }

        /// <summary>
        /// Gets the grid interval along X
        /// </summary>
        double GridSpacingX { get; }

        /// <summary>
        /// Gets the grid interval along Y
        /// </summary>
        double GridSpacingY { get; }

        /// <summary>
        /// Returns the unique Triangle at the given IPoint
        /// </summary>
        /// <param name="point">The position on the surface</param>
        ISurfaceTriangle TriangleAtPoint(IPoint point);

        /// <summary>
        /// Returns whether the given point lies on the current surface
        /// </summary>
        /// <param name="point">The position on the surface</param>
        bool PointIsOnSurface(IPoint point);

        /// <summary>
        /// Returns the elevation at which the given IPoint lies on the given surface
        /// </summary>
        /// <param name="point">The position on the surface</param>
        double ElevationAtLocation(IPoint point);

        /// <summary>
        /// Gets the Surface Analysis of the triangulated surface
        /// </summary>
        ISurfaceAnalysis SurfaceAnalysis { get; }
    }
}
