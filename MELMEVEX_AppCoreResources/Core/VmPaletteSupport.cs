namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// One tab of the support palette: a named web link (<see cref="UI.UcPaletteSupport"/>).
    /// </summary>
    public class VmPaletteSupport
    {
        public VmPaletteSupport(string paletteName, string url, string description)
        {
            PaletteName = paletteName;
            Url = url;
            Description = description;
        }

        public string PaletteName { get; }

        public string Url { get; }

        public string Description { get; }
    }
}
