// Stand-in for the CAD host's colour API (Autodesk.AutoCAD.Colors): indexed colours.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByAci = 195 }

    public sealed class Color
    {
        Color(ColorMethod method, short index) { ColorMethod = method; ColorIndex = index; }
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex) =>
            new Color(colorMethod, colorMethod == ColorMethod.ByLayer ? (short)256 : colorMethod == ColorMethod.ByBlock ? (short)0 : colorIndex);
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public override string ToString() => ColorMethod == ColorMethod.ByLayer ? "BYLAYER" : ColorMethod == ColorMethod.ByBlock ? "BYBLOCK" : ColorIndex.ToString();
    }
}
