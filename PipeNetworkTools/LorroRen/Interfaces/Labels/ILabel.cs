using LorroRen.Enums;
using LorroRen.Interfaces.Styles;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for a Label object instance whose style is defined by the containing Collection
    /// </summary>
    public interface ILabel
    {
        /// <summary>
        /// Gets the name of the label.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the description of the label.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets or sets the rotation of the label.
        /// </summary>
        double Rotation { get; set; }

        /// <summary>
        /// Gets or sets the insertion location of the label.
        /// </summary>
        IPoint InsertionLocation { get; set; }

        /// <summary>
        /// Gets or sets the dragged location of the label.
        /// </summary>
        IPoint DraggedLocation { get; set; }

        /// <summary>
        /// Gets the type of the label.
        /// </summary>
        LabelType Type { get; }

        /// <summary>
        /// Gets the style of the label.
        /// </summary>
        IStyle Style { get; set; }

        /// <summary>
        /// Creates the label instance from the attached style information
        /// </summary>
        /// <param name="ownerSurface">The surface owner of the label</param>
        bool Create(ISurface ownerSurface);
    }
}
