/*
 * Static helpers that turn numbers and enum values into display text: station strings,
 * feet-and-inch strings, fixed decimal places, leading zero padding and keyword strings, plus a
 * check for a fixed set of punctuation characters in names. CorrectPrecision writes the current
 * culture's decimal separator, and the string LeadingDigits searches for that same separator, so
 * the two can be chained.
 */
using Autodesk.Civil.DatabaseServices;
using Enums = Settings.Enums;
using RaldaTia.Localization;

namespace PipeNetworkTools.UI
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using AECC = Autodesk.Civil.DatabaseServices;

    /// <summary>
    /// The formatting class.
    /// </summary>
    public class Formatting
    {
        /// <summary>
        /// The convert to station.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="precision">
        /// The precision.
        /// </param>
        /// <returns>
        /// The System.String.
        /// </returns>
        public static string ConvertToStation(double value, int precision)
        {
            // Splits the rounded value into whole hundreds and the rest, written as
            // hundreds+remainder with the remainder padded to two whole digits. Example: 1234.5 at
            // precision 2 gives 12 and 34.5, so 12+34.50; 1205.3 gives 12 and 5.3, so 12+05.30.
            // NaN gives an empty string, and any value that rounds to 0 gives 0+00 whatever the
            // precision.
            string station = "";

            if (!double.IsNaN(value))
            {
                double val = Math.Round(value, precision);

                if (val == 0)
                {
                    station = "0+00";
                }
                else
                {
                    double hundreds = val / 100;

                    double wholeHundreds = Math.Truncate(hundreds);

                    // The remainder is rounded to two places here, before the final rounding to
                    // the precision.
                    double remainder = Math.Round((hundreds - wholeHundreds) * 100, 2);

                    if (remainder >= 10)
                    {
                        station = wholeHundreds + "+" + string.Format("{0:F" + precision + "}", Math.Round(remainder, precision));
                    }
                    else
                    {
                        station = wholeHundreds + "+0" + string.Format("{0:F" + precision + "}", Math.Round(remainder, precision));
                    }
                }
            }

            return station;
        }

        /// <summary>
        /// Convert Enum ENUM AlignMode to string.
        /// </summary>
        /// <returns>
        /// The string.
        /// </returns>
        public static string ConvertMode(Enums.AlignMode alignMode)
        {
            // Only the inside crown, centerline and inside invert modes have keywords; every other
            // mode, including the outside crown and outside invert, gives an empty string.
            switch (alignMode)
            {
                case Enums.AlignMode.CrownInside:
                    return Keywords.KeywordCrown;
                case Enums.AlignMode.Centerline:
                    return Keywords.KeywordCenterline;
                case Enums.AlignMode.InvertInside:
                    return Keywords.KeywordInvert;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Convert Enum ENUM SelectionMode to string.
        /// </summary>
        /// <returns>
        /// The string.
        /// </returns>
        public static string ConvertMode(Enums.SelectionMode selectionMode)
        {
            // Unlisted values give an empty string, as in the other ConvertMode overloads.
            switch (selectionMode)
            {
                case Enums.SelectionMode.Default:
                    return Keywords.KeywordSettings;
                case Enums.SelectionMode.Network:
                    return Keywords.KeywordNetwork;
                case Enums.SelectionMode.Multiple:
                    return Keywords.KeywordMultiple;
                case Enums.SelectionMode.Path:
                    return Keywords.KeywordPath;
                case Enums.SelectionMode.All:
                    return Keywords.KeywordAll;
                case Enums.SelectionMode.Alignment:
                    return Keywords.KeywordAlignment;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Convert Enum ENUM SlopeMode to string.
        /// </summary>
        /// <returns>
        /// The string.
        /// </returns>
        public static string ConvertMode(Enums.SlopeMode slopeMode)
        {
            switch (slopeMode)
            {
                case Enums.SlopeMode.Decimal:
                    return Keywords.KeywordDecimal;
                case Enums.SlopeMode.Percentage:
                    return Keywords.KeywordPercentage;
                default:
                    return "";
            }
        }

        public static string ConvertMode(Enums.YesNo yesNo)
        {
            switch (yesNo)
            {
                case Enums.YesNo.Yes:
                    return Keywords.KeywordYes;
                case Enums.YesNo.No:
                    return Keywords.KeywordNo;
                default:
                    return "";
            }
        }

        /// <summary>
        /// True when the name holds any of &lt; &gt; / : ; = | , * ? or an apostrophe; a null name
        /// makes Regex.IsMatch throw.
        /// </summary>
        public static bool DoesStringContainInvalidCivil3DCharacter(string nm)
        {
            Regex containsABadCharacter = new Regex("[<>/:;=|,*?\']");

            return containsABadCharacter.IsMatch(nm);
        }

        /// <summary>
        /// Treats the value as decimal feet: the whole part is the feet, and the fraction times 12,
        /// rounded to a whole number, is the inches. Example: 5.5 gives 5' - 6" and -2.25 gives -2'
        /// - 3". The sign is added separately, so -0.5 still gets a minus: -0' - 6".
        /// </summary>
        public static string ToFeetAndInches(double aDouble)
        {
            string feetAndInches = "";

            if (aDouble < 0)
            {
                feetAndInches = "-";
            }

            double feet = Math.Truncate(aDouble);

            double inches = (aDouble - feet) * 12;

            feetAndInches = feetAndInches + Math.Abs(feet) + "' - " + Math.Round(Math.Abs(inches), 0) + "\"";

            return feetAndInches;
        }

        //take a value, round it to the correct precision, add zeros where necessary (7.8 with precision 2 gives 7.80)
        public static string CorrectPrecision(double valueToCheck, int precision)
        {
            // NaN gives an empty string, and precision 0 returns the rounded whole number.
            // Example: 7 at precision 3 becomes 7, then 7.0, then 7.000, and under a culture with
            // a comma separator it is returned as 7,000.
            string val = "";

            if (!double.IsNaN(valueToCheck))
            {
                // This uses the invariant culture's ToString, so "." is the decimal
                // mark; the current culture's decimal separator is put back on return.
                val = Math.Round(valueToCheck, precision).ToString(CultureInfo.InvariantCulture);

                if (precision > 0)
                {
                    int spot = val.IndexOf(".");

                    if (spot < 0)
                    {
                        val += ".0";
                        spot = val.IndexOf(".");
                    }

                    int decCount = val.Substring(spot + 1).Length;

                    while (decCount < precision)
                    {
                        val += "0";
                        spot = val.IndexOf(".");
                        decCount = val.Substring(spot + 1).Length;
                    }
                }
            }

            return val.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
        }

        //take a value, round it to the correct precision, add zeros where necessary (7.8 with precision 2 gives 7.80)
        public static string CorrectPrecision(string valueToCheck, int precision)
        {
            // Parses with the current culture; text that does not parse counts as 0, so abc at
            // precision 2 gives 0.00 with the current separator.
            double.TryParse(valueToCheck, out var temp);

            string val = Math.Round(temp, precision).ToString(CultureInfo.InvariantCulture);

            if (precision > 0)
            {
                int spot = val.IndexOf(".");

                if (spot < 0)
                {
                    val += ".0";
                    spot = val.IndexOf(".");
                }

                int decCount = val.Substring(spot + 1).Length;

                while (decCount < precision)
                {
                    val += "0";
                    spot = val.IndexOf(".");
                    decCount = val.Substring(spot + 1).Length;
                }
            }

            return val.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
        }

        //take a value, pad it with leading zeros until the whole part is longer than the leading count
        public static string LeadingDigits(double valueToCheck, int leadingCount)
        {
            // Zeros go in front until the digits before the point number one more than
            // leadingCount. Example: 5.25 with a count of 2 becomes 05.25, then 005.25. Without a
            // point the whole string is measured, so 7 with a count of 2 becomes 007. The sign is
            // taken off first and put back, giving -005.25 for -5.25.
            bool isNegative = valueToCheck < 0;

            string val = Math.Abs(valueToCheck).ToString();

            if (leadingCount > 0)
            {
                if (val.Contains('.'))
                {
                    while (leadingCount >= val.IndexOf('.'))
                    {
                        val = "0" + val;
                    }
                }
                else
                {
                    while (leadingCount >= val.Length)
                    {
                        val = "0" + val;
                    }
                }
            }

            if (isNegative)
            {
                val = "-" + val;
            }

            return val;
        }

        //take a value, pad it with leading zeros until the whole part is longer than the leading count
        public static string LeadingDigits(string valueToCheck, int leadingCount)
        {
            // Works on text such as CorrectPrecision's output, searching for the current culture's
            // decimal separator. Only a leading minus is removed and restored: with a period
            // separator, -3.5 with a count of 1 becomes 3.5, then 03.5, and is returned as -03.5.
            // A null string makes StartsWith throw.
            bool isNegative = valueToCheck.StartsWith("-");

            string val = valueToCheck;

            if (isNegative)
            {
                val = val.Remove(val.IndexOf("-"), 1);
            }

            if (leadingCount > 0)
            {
                if (val.Contains(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                {
                    while (leadingCount >= val.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                    {
                        val = "0" + val;
                    }
                }
                else
                {
                    while (leadingCount >= val.Length)
                    {
                        val = "0" + val;
                    }
                }
            }

            if (isNegative)
            {
                val = "-" + val;
            }

            return val;
        }
    }
}
