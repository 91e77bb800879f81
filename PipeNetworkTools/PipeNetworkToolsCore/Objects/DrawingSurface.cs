/*
 * Wraps a Civil 3D surface of the drawing behind the plug-in's ISurface interface, built from the
 * surface's ObjectId. Name, description, handle and erasing come from DrawingCivilEntity, which
 * opens the surface afresh on each access, so values follow later edits to the drawing. The only
 * surface-specific member that works is ElevationAtLocation; every other ISurface member throws
 * NotSupportedException. Code handed a DrawingSurface can therefore look up elevations and
 * identify the surface, but cannot style, edit or measure it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using System;
using System.Collections.Generic;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// A surface of the drawing seen as an ISurface, as the crossing label editor picks it; its
    /// name and elevations are read from the surface as it is now.
    /// </summary>
    public class DrawingSurface : DrawingCivilEntity<Surface>, ISurface
    {
        /// <summary>
        /// Only the id is kept; the surface is opened for read each time a member needs it, so a
        /// surface erased after construction fails on access instead of giving stale data.
        /// </summary>
        public DrawingSurface(ObjectId surfaceId) : base(surfaceId) { }

        /// <summary>
        /// NaN where the point lies outside the surface.
        /// </summary>
        public double ElevationAtLocation(IPoint point)
        {
            // FindElevationAtXY uses only X and Y; the point's Z plays no part in the result.
            try
            {
                return Part().FindElevationAtXY(point.X, point.Y);
            }
            catch (PointNotOnEntityException)
            {
                // A point outside the surface's extent or boundary yields NaN instead of an
                // exception. Callers can test the result with double.IsNaN, and CrossingLabel's
                // formatting turns NaN into "???".
                return double.NaN;
            }
        }

        // The members below edit the surface, hand out objects the plug-in has no own model of
        // (styles, labels, triangles, analysis) or measure what nothing asks for.
        public bool IsDataReference => throw new NotSupportedException();

        public string SourceDrawing => throw new NotSupportedException();

        public SurfaceType Type => throw new NotSupportedException();

        /// <summary>
        /// Style and RebuildAutomatic throw on set as well as get, so even assigning the same value
        /// fails.
        /// </summary>
        public ISurfaceStyle Style { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public bool RebuildAutomatic { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public List<ISurfaceContourLabelGroup> ContourLabelGroups => throw new NotSupportedException();

        public List<ISurfaceElevationLabel> ElevationLabels => throw new NotSupportedException();

        public List<ISurfaceSlopeLabel> SlopeLabels => throw new NotSupportedException();

        public void AddContours(List<IPolyline> contours, double midOrdinate = 0.1, double maxDistance = 10.0, double weedDistance = 5.0, double weedAngle = 4.0) => throw new NotSupportedException();

        public void AddBoundary(IPolyline boundary, SurfaceBoundaryType boundaryType, double midOrdinate = 0.1) => throw new NotSupportedException();

        public void AddBoundaries(List<IPolyline> boundaries, SurfaceBoundaryType boundaryType, double midOrdinate = 0.1) => throw new NotSupportedException();

        public void PasteSurface(ISurface surface) => throw new NotSupportedException();

        public double MinElevation => throw new NotSupportedException();

        public double MaxElevation => throw new NotSupportedException();

        public int RevisionNumber => throw new NotSupportedException();

        public int NumberOfPoints => throw new NotSupportedException();

        public double MinXCoordinate => throw new NotSupportedException();

        public double MaxXCoordinate => throw new NotSupportedException();

        public double MinYCoordinate => throw new NotSupportedException();

        public double MaxYCoordinate => throw new NotSupportedException();

        public double MeanElevation => throw new NotSupportedException();

        public int NumberOfTriangles => throw new NotSupportedException();

        public double MaxTriangleArea => throw new NotSupportedException();

        public double MinTriangleArea => throw new NotSupportedException();

        public double MaxTriangleLength => throw new NotSupportedException();

        public double MinTriangleLength => throw new NotSupportedException();

        public double SurfaceArea2D => throw new NotSupportedException();

        public double SurfaceArea3D => throw new NotSupportedException();

        public double MinGradeSlope => throw new NotSupportedException();

        public double MaxGradeSlope => throw new NotSupportedException();

        public double MeanGradeSlope => throw new NotSupportedException();

        public double Orientation => throw new NotSupportedException();

        public double GridSpacingX => throw new NotSupportedException();

        public double GridSpacingY => throw new NotSupportedException();

        public ISurfaceTriangle TriangleAtPoint(IPoint point) => throw new NotSupportedException();

        /// <summary>
        /// This check throws. To find out whether a point lies on the surface, call
        /// ElevationAtLocation and test the result for NaN.
        /// </summary>
        public bool PointIsOnSurface(IPoint point) => throw new NotSupportedException();

        /// <summary>
        /// Read access to any of these members throws, so the class must not be handed to code that
        /// lists or serialises all surface properties.
        /// </summary>
        public ISurfaceAnalysis SurfaceAnalysis => throw new NotSupportedException();
    }
}
