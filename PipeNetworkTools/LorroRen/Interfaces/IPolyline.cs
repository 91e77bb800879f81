using LorroRen.Enums;
using System;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Polyline object interface
    /// </summary>
    public interface IPolyline : IEntity
    {
        /// <summary>
        /// Gets or sets the name of the layer.
        /// </summary>
        string LayerName { get; set; }

        /// <summary>
        /// Gets the polyline type
        /// </summary>
        PolylineType Type { get; }

        /// <summary>
        /// Gets or sets the elevation of the polyline.
        /// </summary>
        double Elevation { get; set; }
    }
}
