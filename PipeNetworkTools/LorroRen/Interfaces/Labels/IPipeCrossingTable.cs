using LorroRen.Interfaces.Styles;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for a Pipe Crossing Table object
    /// </summary>
    public interface IPipeCrossingTable
    {
        /// <summary>
        /// Gets or sets the style of the table.
        /// </summary>
        ITableStyle TableStyle { get; set; }

        /// <summary>
        /// Gets or sets the Pipe-Surface Label references used in the table.
        /// </summary>
        IList<IPipeCrossingLabel> CrossingLabels { get; set; }

        /// <summary>
        /// Gets the insertion location of the table.
        /// </summary>
        IPoint InsertionPoint { get; }

        /// <summary>
        /// Converts the AcadTable to the Style.
        /// </summary>
        void ConvertTableToStyle();

        /// <summary>
        /// Creates an autocad table object in the drawing
        /// </summary>
        bool CreateTable();

        /// <summary>
        /// Updates the autocad table based on the table style settings.
        /// </summary>
        bool UpdateTable();
    }
}
