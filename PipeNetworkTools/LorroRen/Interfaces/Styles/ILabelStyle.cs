using LorroRen.Enums;
using LorroRen.Interfaces.Labels;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Styles
{
    /// <summary>
    /// The interface of a LabelStyle object which encapsulates a set of expressions and properties needed to generate a pipe-surface label
    /// </summary>
    public interface ILabelStyle : IStyle
    {
        /// <summary>
        /// Gets or sets the description of the label style.
        /// </summary>
        string Description { get; set; }
        
        /// <summary>
        /// Gets or sets the style type of the label style.
        /// </summary>
        StyleType StyleType { get; set; }

        /// <summary>
        /// Gets or sets the autocad object style of the label style.
        /// </summary>
        string AcadObjectStyleName { get; set; }
        
        /// <summary>
        /// Gets or sets the specified rotation of the label.
        /// </summary>
        double LabelRotation { get; set; }

        /// <summary>
        /// Gets or sets the string content of the label.
        /// </summary>
        string LabelContent { get; set; }

        /// <summary>
        /// Gets or sets the name of the layer that the label will be placed in.
        /// </summary>
        string LabelLayerName { get; set; }

        /// <summary>
        /// Gets the properties of the label style.
        /// </summary>
        IList<IProperty> Properties { get; }

        /// <summary>
        /// Gets the expressions of the label style.
        /// </summary>
        IList<IExpression> Expressions { get; }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        object Color { get; set; }
    }
}
