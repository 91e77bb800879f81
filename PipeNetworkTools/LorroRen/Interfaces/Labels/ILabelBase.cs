using LorroRen.Enums;
using LorroRen.Interfaces.Styles;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for a base Label object
    /// </summary>
    public interface ILabelBase : IEntity
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        long ID { get; }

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
        /// Processes the label content string.
        /// </summary>
        string ProcessLabelContentString(string labelContent);
    }
}
