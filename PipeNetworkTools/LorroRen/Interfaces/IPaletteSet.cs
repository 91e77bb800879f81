using System.Linq;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Palette Set object interface
    /// </summary>
    public interface IPaletteSet
    {
        /// <summary>
        /// Add a palette to the set
        /// </summary>
        void AddPalette(IPalette palette);

        /// <summary>
        /// Removes a palette from the set
        /// </summary>
        void RemovePalette(IPalette palette);

        /// <summary>
        /// Activates the palette named, and makes it visible
        /// </summary>
        void ActivatePalette(string paletteName);
    }
}
