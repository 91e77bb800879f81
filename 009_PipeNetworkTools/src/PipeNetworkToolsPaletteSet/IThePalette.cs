/*
 * Contract for a named palette that can close itself or its set.
 */
namespace PipeNetworkToolsPaletteSet
{
    public interface IThePalette
    {
        ThePaletteSet PaletteSet { get; set; }
        string PaletteName { get; }

        void Close();
        void ClosePaletteSet();
    }
}
