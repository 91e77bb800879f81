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
        // Names the other callers use for their own reference sets; each keeps its own value.
        Both, NetworkCenterAlignment, Auto, Global, Surface, KeepExisting, Outside, TopOffset, OD,
        Center, Centre, Obvert, Soffit, Sump, Back, Base, BaseBottom, CrownTop, SlopeByCenterline,
        CrownInside, CrownOutside, InvertInside, InvertOutside, OutsideCrown, InvertToInvert, Sewer, Utility,
        OutsourseCrown, OutsourseInvert,
        Nominal, Inward, InwardUp, Outward, OutwardUp,
    }
}
