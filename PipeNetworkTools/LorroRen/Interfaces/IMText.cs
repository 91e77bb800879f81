namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Text object interface
    /// </summary>
    public interface IMText : IEntity
    {
        /// <summary>
        /// Gets or sets the location of the text block.
        /// </summary>
        IPoint Location { get; set; }

        /// <summary>
        /// Gets or sets the string value of the text.
        /// </summary>
        string Content { get; set; }

        /// <summary>
        /// Gets or sets the style name belonging to the text.
        /// </summary>
        string StyleName { get; set; }

        /// <summary>
        /// Gets or sets the style handle belonging to the text.
        /// </summary>
        long StyleHandle { get; set; }

        /// <summary>
        /// Gets or sets the width of the text block.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the text block.
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Gets or sets the text height of the text block.
        /// </summary>
        double TextHeight { get; set; }

        /// <summary>
        /// Gets or sets the rotation of the text block.
        /// </summary>
        double Rotation { get; set; }
    }
}
