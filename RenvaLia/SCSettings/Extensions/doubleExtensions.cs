/*
 * Tolerance-aware comparisons, rounding and clamping helpers for double values. The OrEqual checks
 * first test closeness within DefaultTolerance, then fall back to a strict comparison.
 */
using System;

namespace SCSettings.Extensions
{
    public static class doubleExtensions
    {
        private const double DefaultTolerance = 0.000001;
        private const double SafeMax = 39614081257132168796771975168.0;
        private const double SafeMin = -39614081257132168796771975168.0;

        /// <summary>
        /// Example: 1.0000005 against 1 differs by 5e-7, which is within DefaultTolerance, so this
        /// returns true even though left is larger.
        /// </summary>
        public static bool IsLessThanOrEqual(this double left, double right, double tolerance = DefaultTolerance) => left.IsClose(right, DefaultTolerance) || left.IsLessThan(right, tolerance);

        public static bool IsLessThan(this double left, double right, double tolerance = DefaultTolerance) => left < right;

        public static bool IsGreaterThanOrEqual(this double left, double right, double tolerance = DefaultTolerance) => left.IsClose(right, DefaultTolerance) || left.IsGreaterThan(right, tolerance);

        public static bool IsGreaterThan(this double left, double right, double tolerance = DefaultTolerance) => left > right;

        public static bool IsClose(this double left, double right, double tolerance = DefaultTolerance)
        {
            return Math.Abs(left - right) <= tolerance;
        }

        /// <summary>
        /// 3.0 and -2.0 leave a zero remainder and return true; 3.5 leaves 0.5 and returns false.
        /// </summary>
        public static bool IsInteger(this double val) => Math.Abs(val % 1) <= 4.94e-322;

        public static int ToClosestInt(this double val)
        {
            // Rounds half away from zero, because the int cast truncates toward zero: 2.5 becomes
            // 3, -2.5 becomes -3, and -2.4 becomes -2.
            if (val < 0)
            {
                return (int)(val - 0.5);
            }

            return (int)(val + 0.5);
        }

        public static int ToLowerInt(this double val)
        {
            // Negative inputs and values within DefaultTolerance of zero return 0; 3.7 floors to
            // 3.
            if(val.IsLessThanOrEqual(0))
            {
                return 0;
            }

            return (int)Math.Floor(val);            
        }

        /// <summary>
        /// Converts a double value to be within the safe range for decimal conversion.
        /// Values too large or too small will be clamped to the safe range.
        /// </summary>
        /// <param name="value">The double value to convert</param>
        /// <returns>A double value within the safe decimal conversion range</returns>
        public static double ToSafeDecimal(this double value)
        {
            if (double.IsNaN(value))
                return 0;

            // IsInfinity is true for either sign, so negative infinity also returns SafeMax.
            if (double.IsInfinity(value))
                return SafeMax;

            if (value > SafeMax)
                return SafeMax;

            if (value < SafeMin)
                return SafeMin;

            return value;
        }
    }
}
