using System;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Alignment object interface
    /// </summary>
    public interface IAlignment : ICivilEntity
    {
        /// <summary>
        /// Gets the name of the side for the supplied offset from the alignment center
        /// </summary>
        /// <param name="offset">The offset to test</param>
        /// <returns>A string of "Left", "Right", or "Center"</returns>
        string Side(double offset);

        /// <summary>
        /// Gets the unadjusted station and offset at a IPoint
        /// </summary>
        /// <param name="point">The point to query for station and offset</param>
        Tuple<double, double> StationOffsetAtPoint(IPoint point);

        /// <summary>
        /// Gets the adjusted string of the station value.
        /// </summary>
        /// <param name="rawStation">The raw value of the station</param>
        string GetStationStringWithEquations(double rawStation);
    }
}
