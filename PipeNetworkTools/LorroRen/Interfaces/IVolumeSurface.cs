namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Surface Volumn object interface
    /// </summary>
    public interface IVolumeSurface : ISurface
    {
        /// <summary>
        /// Gets the base surface.
        /// </summary>
        ISurface BaseSurface { get; }

        /// <summary>
        /// Gets the comparison surface.
        /// </summary>
        ISurface ComparisonSurface { get; }

        /// <summary>
        /// Gets the adjusted cut volume.
        /// </summary>
        double CutVolumeAdj { get; }

        /// <summary>
        /// Gets the adjusted fill volume.
        /// </summary>
        double FillVolumeAdj { get; }

        /// <summary>
        /// Gets the adjusted net volume.
        /// </summary>
        double NetVolumeAdj { get; }

        /// <summary>
        /// Gets the cut volume.
        /// </summary>
        double CutVolume { get; }

        /// <summary>
        /// Gets the fill volume.
        /// </summary>
        double FillVolume { get; }

        /// <summary>
        /// Gets the net volume.
        /// </summary>
        double NetVolume { get; }

        /// <summary>
        /// Gets the cut factor.
        /// </summary>
        double CutFactor { get; }

        /// <summary>
        /// Gets the fill factor.
        /// </summary>
        double FillFactor { get; }
    }
}
