namespace Settings.Enums
{
    /// <summary>
    /// How a pipe length is measured: centre or end points, plan or 3D.
    /// </summary>
    public enum PipeLengthType
    {
        CenterToCenter2D,
        CenterToCenter3D,
        EndToEnd2D,
        EndToEnd3D
    }
}
