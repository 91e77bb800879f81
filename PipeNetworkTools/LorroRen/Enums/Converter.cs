/*
 * Maps a surface-selection name to its SurfaceSelectionType value through an exact, case-sensitive
 * string match, falling back to AllSurfaces when nothing matches.
 */
using System;
using FenviLia;

namespace LorroRen.Enums
{
    public static class Converter
    {
        public static SurfaceSelectionType GetSurfaceSelectionType(string selectionTypeString)
        {
            switch (selectionTypeString)
            {
                case "AllSurfaces":
                    return SurfaceSelectionType.AllSurfaces;
                case "TinOnly":
                    return SurfaceSelectionType.TinOnly;
                case "GridOnly":
                    return SurfaceSelectionType.GridOnly;
                case "TinVolumeOnly":
                    return SurfaceSelectionType.TinVolumeOnly;
                case "GridVolumeOnly":
                    return SurfaceSelectionType.GridVolumeOnly;
                case "TinAndGrid":
                    return SurfaceSelectionType.TinAndGrid;
                case "TinAndGridVolume":
                    return SurfaceSelectionType.TinAndGridVolume;

                // Null, unknown names and names that differ only in letter case all land here and
                // yield AllSurfaces.
                default:
                    return SurfaceSelectionType.AllSurfaces;
            }
        }
    }
}
