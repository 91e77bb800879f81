using System;

namespace PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD
{
    /// <summary>
    /// Extension class for <see cref="Autodesk.AutoCAD.DatabaseServices.Arc"/>.
    /// </summary>
    public static class ArcExtensions
    {
        /// <summary>
        /// Returns the bulge of the <paramref name="arc"/>.
        /// </summary>
        public static double GetBulge(this Autodesk.AutoCAD.DatabaseServices.Arc arc)
        {
            // Bulge is the tangent of a quarter of the included angle, so a half-circle arc (π
            // radians) gives tan(π/4) = 1.
            double d = arc.EndAngle - arc.StartAngle;
            if (d < 0.0)
                d += 2.0 * Math.PI;
            return Math.Tan(d / 4.0);
        }
    }
}
