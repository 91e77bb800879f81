/*
 * Fixed unit, angle-style and compass-direction label strings named for report formatting, kept as
 * compile-time constants.
 */
using System.Windows.Controls;

namespace PipeNetworkStructureReport.Utilities
{
    /// <summary>
    /// Despite the class name, the values are literals and do not vary with the current UI culture;
    /// as const fields they are copied into each place that uses them at compile time.
    /// </summary>
    internal static class LocalizedRes
    {
        /// <summary>
        /// The area and volume abbreviations differ in punctuation, for example the trailing period
        /// in Cu.M. but none in Cu.Ft, so each label must be used verbatim.
        /// </summary>
        internal const string ReportFormat_CuM = "Cu.M.";
        internal const string ReportFormat_Acre = "Acre";
        internal const string ReportFormat_CuFt = "Cu.Ft";
        internal const string ReportFormat_CuYd = "Cu.Yd";
        /// <summary>
        /// Each angle-style tag here and further down carries its own parentheses.
        /// </summary>
        internal const string ReportFormat_Decimal = "(d)";
        internal const string ReportFormat_Dms = "(dms)";
        /// <summary>
        /// Compass directions appear as full words in lower, title and upper case, and as single
        /// letters in lower and upper case, so the field name chooses the casing.
        /// </summary>
        internal const string ReportFormat_EastLowercase = "east";
        internal const string ReportFormat_EastTitleCaps = "East";
        internal const string ReportFormat_EastUppercase = "EAST";
        internal const string ReportFormat_ELowercase = "e";
        internal const string ReportFormat_EUppercase = "E";
        /// <summary>
        /// Foot is a single apostrophe, and Inch, below, is an escaped double-quote character.
        /// </summary>
        internal const string ReportFormat_Foot = "'";
        internal const string ReportFormat_G = "(g)";
        internal const string ReportFormat_Hectare = "Hectare";
        internal const string ReportFormat_Inch = "\"";
        internal const string ReportFormat_Km = "km";
        internal const string ReportFormat_M = "m";
        internal const string ReportFormat_Miles = "miles";
        internal const string ReportFormat_NLowercase = "n";
        internal const string ReportFormat_NorthLowercase = "north";
        internal const string ReportFormat_NorthTitleCaps = "North";
        internal const string ReportFormat_NorthUppercase = "NORTH";
        internal const string ReportFormat_NUppercase = "N";
        internal const string ReportFormat_R = "(r)";
        internal const string ReportFormat_SLowercase = "s";
        internal const string ReportFormat_SouthLowercase = "south";
        internal const string ReportFormat_SouthTitleCaps = "South";
        internal const string ReportFormat_SouthUppercase = "SOUTH";
        internal const string ReportFormat_SqFt = "Sq.Ft.";
        internal const string ReportFormat_SqKm = "Sq.Km.";
        internal const string ReportFormat_SqM = "Sq.M.";
        internal const string ReportFormat_SqMile = "Sq.Mile";
        internal const string ReportFormat_SqYd = "Sq.Yd.";
        internal const string ReportFormat_SUppercase = "S";
        internal const string ReportFormat_WestLowercase = "west";
        internal const string ReportFormat_WestTitleCaps = "West";
        internal const string ReportFormat_WestUppercase = "WEST";
        internal const string ReportFormat_WLowercase = "w";
        internal const string ReportFormat_WUppercase = "W";
        internal const string ReportFormat_yd = "yd";
    }
}
