/*
 * Four pipe length measurements: center-to-center or end-to-end, each in 2D or 3D. Every later
 * name is an alias sharing one of those four values, so ToString on an alias may return another
 * name.
 */
namespace Settings.Enums
{
    public enum PipeLengthType
    {
        CenterToCenter2D,
        CenterToCenter3D,
        EndToEnd2D,
        EndToEnd3D,
        // The same four lengths under the names the quantity callers use.
        Center2D = CenterToCenter2D, Center3D = CenterToCenter3D, Edge2D = EndToEnd2D, Edge3D = EndToEnd3D,
        InsideEdge2D = EndToEnd2D, InsideEdge3D = EndToEnd3D, Center_2D = CenterToCenter2D, Center_3D = CenterToCenter3D,
        Inside_2D = EndToEnd2D, Inside_3D = EndToEnd3D, Center2DPipeLength = CenterToCenter2D,
        Center3DPipeLength = CenterToCenter3D, Edge2DPipeLength = EndToEnd2D, Edge3DPipeLength = EndToEnd3D
    }
}
