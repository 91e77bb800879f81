using LorroRen.Interfaces.Styles;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for the Surface Contour Label Group object
    /// </summary>
    public interface ISurfaceContourLabelGroup : ISurfaceLabel
    {
        /// <summary>
        /// Gets or sets the contour label owner.
        /// </summary>
        ISurface Owner { get; set; }

        /// <summary>
        /// Gets or sets the surface major label group style.
        /// </summary>
        ISurfaceContourLabelStyle MajorStyle { get; set; }

        /// <summary>
        /// Gets or sets the major label group visibility.
        /// </summary>
        bool MajorIsVisible { get; set; }

        /// <summary>
        /// Gets or sets the surface minor label group style.
        /// </summary>
        ISurfaceContourLabelStyle MinorStyle { get; set; }

        /// <summary>
        /// Gets or sets the minor label group visibility.
        /// </summary>
        bool MinorIsVisible { get; set; }

        /// <summary>
        /// Gets or sets the surface user label group style.
        /// </summary>
        ISurfaceContourLabelStyle UserStyle { get; set; }
        
        /// <summary>
        /// Gets or sets the user label group visibility.
        /// </summary>
        bool UserIsVisible { get; set; }

        /// <summary>
        /// Gets or sets the label points.
        /// </summary>
        List<IPoint> Points { get; set; }
    }
}
