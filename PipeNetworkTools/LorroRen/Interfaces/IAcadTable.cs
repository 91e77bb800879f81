using LorroRen.Interfaces.Styles;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface that defines a AutoCAD Table object
    /// </summary>
    public interface IAcadTable : IEntity
    {
        /// <summary>
        /// Gets the location of the Table
        /// </summary>
        IPoint Location { get; set; }

        /// <summary>
        /// Gets the style name of the Table
        /// </summary>
        string StyleName { get; }

        /// <summary>
        /// Gets the style handle of the Table
        /// </summary>
        long StyleHandle { get; set; }

        /// <summary>
        /// Gets the width of the Table
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Gets the height of the Table
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Gets the rotation of the Table
        /// </summary>
        double Rotation { get; set; }

        /// <summary>
        /// Updates the table with new information to display
        /// </summary>
        /// <param name="rowData">The collection of strings to display in the table</param>
        /// <param name="tableStyle">The style to apply to the table</param>
        bool UpdateTable(List<string[]> rowData, ITableStyle tableStyle);
    }
}
