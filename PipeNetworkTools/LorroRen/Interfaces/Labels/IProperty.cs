using LorroRen.Enums;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for a Property object whose type is defined typically by the encapsulating LabelStyle
    /// within a Pipe-Surface Label object
    /// </summary>
    public interface IProperty
    {
        /// <summary>
        /// Gets the code of the property.
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Gets the value of the property.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the list of property modifier formats.
        /// </summary>
        Dictionary<LabelStyleModifierType, int> Modifiers { get; }

        /// <summary>
        /// Updates the values.
        /// </summary>
        /// <param name="propertyCode">The property code.</param>
        void UpdateValues(string propertyCode);
    }
}
