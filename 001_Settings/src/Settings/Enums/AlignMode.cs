namespace Settings.Enums
{
    /// <summary>
    /// Vertical reference on a pipe used for alignment.
    /// </summary>
    public enum AlignMode
    {
        Top,
        Crown,
        Centerline,
        Invert,
        Bottom,
    }
}
