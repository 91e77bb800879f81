using LorroRen.Interfaces.Collections;
using System;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for an Expression object stored within a Drawing
    /// </summary>
    public interface IExpression : ICollectible, ICloneable
    {
        /// <summary>
        /// Gets or sets the format that the output of the expression
        /// </summary>
        int FormatResultAs { get; set; }

        /// <summary>
        /// Gets or sets the expression string
        /// </summary>
        string ExpressionString { get; set; }

        /// <summary>
        /// Creates a new Property object from the current Expression object
        /// </summary>
        IProperty AsProperty();
    }
}
