using System;

namespace PipeNetworkStructureReport.Extensions
{
    public static class doubleExtensions
    {
        /// <summary>
        /// Determines if the other value is close enough to this.
        /// </summary>
        /// <param name="val">This value.</param>
        /// <param name="val2">The other value.</param>
        /// <param name="closeness">The allowable difference between the 2 values.</param>
        /// <returns></returns>
        public static bool IsClose(this double val, double val2, double closeness = 0.000001)
        {
            // Two NaN values count as close, so unset elevations compare equal; NaN against a
            // number is never close because the difference is NaN.
            if (double.IsNaN(val) && double.IsNaN(val2))
            {
                return true;
            }

            // Strict less-than: a difference exactly equal to closeness is not close, and zero
            // closeness never matches.
            return (Math.Abs(val - val2) < closeness);
        }

        /// <summary>
        /// Determines if the value is greater than or very close to the other value
        /// </summary>
        /// <param name="val"></param>
        /// <param name="val2"></param>
        /// <param name="closeness">The allowable difference between the 2 values.</param>
        /// <returns></returns>
        public static bool GreaterThanOrClose(this double val, double val2, double closeness)
        {
            if (double.IsNaN(val) && double.IsNaN(val2))
            {
                return true;
            }

            if (val > val2)
            {
                return true;
            }

            // Covers values just below val2, e.g. 4.9995 against 5.0 with closeness 0.001 returns
            // true.
            if (val.IsClose(val2, closeness))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Rounds to the given number of decimals, halves away from zero.
        /// </summary>
        public static double RoundDouble(this double number, int decimals, Autodesk.Civil.RoundingType rounding)
        {
            return Math.Round(number, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Example: 90 degrees gives PI/2, about 1.5708.
        /// </summary>
        public static double DegreeToRadians(this double number)
        {
            return (Math.PI * number) / 180;
        }
    }
}
