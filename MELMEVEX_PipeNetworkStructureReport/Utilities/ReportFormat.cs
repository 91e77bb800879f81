using Autodesk.Civil;

namespace PipeNetworkStructureReport.Utilities
{
    /// <summary>
    /// Formats report values the way the drawing's ambient settings ask for.
    /// </summary>
    static class ReportFormat
    {
        /// <summary>
        /// Rounds to the given number of decimals; a negative value keeps its minus sign. With
        /// showUnit the unit mark of the distance unit follows the number.
        /// </summary>
        public static string FormatDistance(double value, LinearUnitType unit, int precision, RoundingType rounding, SignType sign, bool showUnit)
        {
            var text = System.Math.Round(value, precision, System.MidpointRounding.AwayFromZero).ToString("F" + precision);
            if (!showUnit) return text;
            return text + (unit == LinearUnitType.Foot ? LocalizedRes.ReportFormat_Foot : " " + LocalizedRes.ReportFormat_M);
        }
    }
}
