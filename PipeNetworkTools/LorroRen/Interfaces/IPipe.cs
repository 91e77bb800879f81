using LorroRen.Enums;
using Settings.Enums;
using System.Linq;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Pipe object interface
    /// </summary>
    public interface IPipe : ICivilEntity
    {
        /// <summary>
        /// Gets slope calculation between the pipe start and end endpoints
        /// </summary>
        double Slope { get; }

        /// <summary>
        /// Gets the inner height of the pipe
        /// </summary>
        double InnerHeight { get; }

        /// <summary>
        /// Gets the inner width of the pipe
        /// </summary>
        double InnerWidth { get; }

        /// <summary>
        /// Gets the outer height of the pipe
        /// </summary>
        double OuterHeight { get; }

        /// <summary>
        /// Gets the outer width of the pipe
        /// </summary>
        double OuterWidth { get; }

        /// <summary>
        /// Gets or sets the start point location of the pipe
        /// </summary>
        IPoint StartPoint { get; set; }

        /// <summary>
        /// Gets or sets the end point location of the pipe
        /// </summary>
        IPoint EndPoint { get; set; }

        /// <summary>
        /// Gets a value indicating whether the pipe is a curve pipe
        /// </summary>
        bool IsCurve { get; }

        /// <summary>
        /// Gets or sets the radius of the arc if this pipe is a curve pipe
        /// </summary>
        double Radius { get; set; }

        /// <summary>
        /// Gets the wall thickness of the pipe
        /// </summary>
        double WallThickness { get; }

        /// <summary>
        /// Gets the pipe network of this pipe
        /// </summary>
        IPipeNetwork Network { get; }

        /// <summary>
        /// Gets or sets the start structure of the pipe
        /// </summary>
        IStructure StartStructure { get; set; }

        /// <summary>
        /// Gets or sets the end structure of the pipe
        /// </summary>
        IStructure EndStructure { get; set; }

        /// <summary>
        /// Gets the part size name of the pipe
        /// </summary>
        string PartSizeName { get; }

        /// <summary>
        /// Gets the material of the pipe
        /// </summary>
        string Material { get; }

        /// <summary>
        /// Returns the invert elevation at the start of the pipe.
        /// </summary>
        /// <param name="alignMode">The invert representation type</param>
        double GetStartElevation(AlignMode alignMode);

        /// <summary>
        /// Returns the invert elevation at the end of the pipe.
        /// </summary>
        /// <param name="alignMode">The invert representation type</param>
        double GetEndElevation(AlignMode alignMode);

        /// <summary>
        /// Returns the invert elevation at the specified distance of the pipe
        /// </summary>
        /// <param name="alignMode">The invert representation type</param>
        /// <param name="distance">The distance along the pipe. Zero is the start of the pipe</param>
        double GetElevationAtDistance(AlignMode alignMode, double distance);

        /// <summary>
        /// Returns the invert elevation at the specified point on or off the pipe
        /// </summary>
        /// <param name="alignMode">The invert representation type</param>
        /// <param name="point">The point to calculate</param>
        double GetElevationAtPoint(AlignMode alignMode, IPoint point);

        /// <summary>
        /// Returns the pipe length between either the curve radius or the true 3d pipe length
        /// </summary>
        /// <param name="pipeLengthType">The length type of either GeometricLength or CurveRadius</param>
        double GetLength(PipeLengthType pipeLengthType);

        /// <summary>
        /// Sets the slope from the start structure based on the start structure invert
        /// </summary>
        /// <param name="slope">The slope value to set</param>
        void SetSlopeFromStart(double slope);

        /// <summary>
        /// Sets the slope from the end structure based on the end structure invert
        /// </summary>
        /// <param name="slope">The slope value to set</param>
        void SetSlopeFromEnd(double slope);
    }
}
