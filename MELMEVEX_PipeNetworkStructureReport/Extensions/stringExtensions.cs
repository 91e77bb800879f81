/*
 * Lenient string-to-number parsing helpers, plus one that spaces out camel-case names.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace PipeNetworkStructureReport.Extensions
{
    public static class stringExtensions
    {
        public static double ToDouble(this string val)
        {
            if (val == "NaN")
            {
                return double.NaN;
            }

            // Keeps only digits, '.' and '-', so "12.5 m" parses as 12.5 and "1,234" as 1234. Text
            // that still fails leaves d at 0.
            val = new string(val.Where(c => char.IsDigit(c) || (c == '.') || (c == '-')).ToArray());
            if (double.TryParse(val, out double d))
            {
                return d;
            }

            return d;
        }

        public static string SplitCamelCase(this string str)
        {
            // Inserts a space before each inner capital run, so "InvertElevation" becomes "Invert
            // Elevation".
            return Regex.Replace(
                str,
                "(\\B[A-Z]+?(?=[A-Z][^A-Z])|\\B[A-Z]+?(?=[^A-Z]))",
                " $1"
                );
        }

        public static int ToInt(this string value)
        {
            // Unparsable or null input returns 0, the value TryParse leaves in result.
            if (int.TryParse(value, out int result))
            {
                return result;
            }

            return result;
        }
    }
}
