using LorroRen.Interfaces.Styles;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for a Pipe Crossing Table Row object
    /// </summary>
    public interface IPipeCrossingTableRow
    {
        /// <summary>
        /// Gets the label.
        /// </summary>
        IPipeCrossingLabel CrossingLabel { get; }

        /// <summary>
        /// Gets or sets the column styles.
        /// </summary>
        IList<ITableStyleColumn> ColumnStyles { get; set; }

        /// <summary>
        /// Gets the output strings.
        /// </summary>
        string[] Output { get; }
    }
}
