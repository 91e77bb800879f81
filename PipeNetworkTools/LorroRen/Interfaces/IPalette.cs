namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Palette object interface
    /// </summary>
    public interface IPalette
    {
        /// <summary>
        /// Gets or sets the paletteset that owns the palette.
        /// </summary>
        IPaletteSet PaletteSet { get; set; }

        /// <summary>
        /// Gets the name of the palette.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Closes the Palette
        /// </summary>
        void Close();

        /// <summary>
        /// Closes the palette's owner.
        /// </summary>
        void ClosePaletteSet();
    }
}
