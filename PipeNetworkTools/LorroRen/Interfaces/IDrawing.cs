using LorroRen.Enums;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Styles;
using System;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Drawing object interface
    /// </summary>
    public interface IDrawing : IEquatable<IDrawing>, IEqualityComparer<IDrawing>
    {
        /// <summary>
        /// Gets the document name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the document path.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets a value indicating whether the document has been modified.
        /// </summary>
        bool IsSaved { get; set; }

        /// <summary>
        /// Gets a value indicating whether the document is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets a value indicating whether the document units are in feet.
        /// </summary>
        bool UnitIsFeet { get; }

        /// <summary>
        /// Gets a list of layer names in the document.
        /// </summary>
        List<string> LayerNames { get; }

        /// <summary>
        /// Gets a list of text style names in the document.
        /// </summary>
        List<string> TextStyleNames { get; }

        /// <summary>
        /// Gets a list of leader style names in the document.
        /// </summary>
        List<string> MLeaderStyleNames { get; }

        /// <summary>
        /// Gets a list of dimension style names in the document.
        /// </summary>
        List<string> DimensionStyleNames { get; }

        /// <summary>
        /// Gets a list of formatted table style type strings in the document.
        /// </summary>
        List<string> TableStyleStrings { get; }

        /// <summary>
        /// Gets a list of AutoCAD Table style names in the document.
        /// </summary>
        List<string> TableStyleNames { get; }

        /// <summary>
        /// Gets a list of surface style names in the document.
        /// </summary>
        List<string> SurfaceStyleNames { get; }

        /// <summary>
        /// Gets a list of surface names in the document.
        /// </summary>
        List<string> SurfaceNames { get; }

        /// <summary>
        /// Gets a list of non-volume surface names in the document.
        /// </summary>
        List<string> NonVolumeSurfaceNames { get; }

        /// <summary>
        /// Gets a list of alignment names in the document.
        /// </summary>
        List<string> AlignmentNames { get; }

        /// <summary>
        /// Gets a list of alignment style strings in the document.
        /// </summary>
        List<string> AlignmentStyles { get; }

        /// <summary>
        /// Gets a list of feature line styles in the document.
        /// </summary>
        List<string> FeatureLineStyleNames { get; }

        /// <summary>
        /// Gets a list of site names in the document.
        /// </summary>
        List<string> SitesNames { get; }

        /// <summary>
        /// Gets a list of surface contour label style names in the document.
        /// </summary>
        List<string> SurfaceLabelContourStyleNames { get; }

        /// <summary>
        /// Gets a list of surface label spot style names in the document.
        /// </summary>
        List<string> SurfaceLabelSpotStyleNames { get; }

        /// <summary>
        /// Gets a list of surface label spot style marker names in the document.
        /// </summary>
        List<string> SurfaceLabelSpotMarkerStyleNames { get; }

        /// <summary>
        /// Gets a list of surface label slope style names in the document.
        /// </summary>
        List<string> SurfaceLabelSlopeStyleNames { get; }

        /// <summary>
        /// Gets a list of profile style names in the document.
        /// </summary>
        List<string> ProfileStyleNames { get; }

        /// <summary>
        /// Gets a list of section style names in the document.
        /// </summary>
        List<string> SectionStyleNames { get; }

        /// <summary>
        /// Gets the list of external references in the document.
        /// </summary>
        List<IDrawing> ExternalReferences { get; }

        /// <summary>
        /// Gets the list of profile views in the document.
        /// </summary>
        List<IProfileView> ProfileViews { get; }

        /// <summary>
        /// Gets the list of alignments in the document.
        /// </summary>
        List<IAlignment> Alignments { get; }

        /// <summary>
        /// Gets the active polyline.
        /// </summary>
        /// <returns>The polyline entity.</returns>
        IPolyline GetPolyline();

        /// <summary>
        /// Gets the name of the current layer.
        /// </summary>
        string GetCurrentLayer();

        /// <summary>
        /// Gets the list of surfaces in the document.
        /// </summary>
        List<ISurface> Surfaces { get; }

        /// <summary>
        /// Gets the dictionary of the styles in the document.
        /// </summary>
        Dictionary<StyleType, List<IStyle>> Styles { get; }

        /// <summary>
        /// Gets the crossing label styles collection.
        /// </summary>
        ICollectionBase CrossingLabelStyles { get; }

        /// <summary>
        /// Gets the pipe crossings collection.
        /// </summary>
        ICollectionBase PipeCrossings { get; }

        /// <summary>
        /// Gets the expressions collection.
        /// </summary>
        ICollectionBase ExpressionsCollection { get; }

        /// <summary>
        /// Gets the list of pipe networks.
        /// </summary>
        /// <param name="includePipeNetworks">Should include gravity pipe networks in the list</param>
        /// <param name="includePressureNetworks">Should include pressure pipe networks in the list</param>
        /// <param name="includeXrefs">Should query the external references</param>
        List<IPipeNetwork> PipeNetworks(bool includePipeNetworks = true, bool includePressureNetworks = true, bool includeXrefs = false);

        /// <summary>
        /// Event that is triggered when the active document is changed
        /// </summary>
        event EventHandler ActiveDrawingChanged;
    }
}
