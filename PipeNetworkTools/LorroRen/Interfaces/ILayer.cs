namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Layer object interface
    /// </summary>
    public interface ILayer
    {
        /// <summary>
        /// Gets or sets the layer name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the layer description.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the layer color.
        /// </summary>
        object Color { get; set; }

        /// <summary>
        /// Gets or sets the layer line type.
        /// </summary>
        string LineType { get; set; }

        /// <summary>
        /// Gets or sets the layer line weight.
        /// </summary>
        string LineWeight { get; set; }

        /// <summary>
        /// Gets or sets the layer transparency.
        /// </summary>
        int Transparency { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to layer is on.
        /// </summary>
        bool On { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to layer is frozen.
        /// </summary>
        bool Frozen { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to layer is plottable.
        /// </summary>
        bool Plottable { get; set; }
    }
}
