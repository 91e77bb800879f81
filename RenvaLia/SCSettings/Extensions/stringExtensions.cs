/*
 * String helpers for parsing loose boolean text, detecting digits, producing a name not yet in a
 * set, and stripping characters not allowed in file names or C3D names. GetUniqueName uses
 * NumberedSuffixRegex to split a name into a base and an optional number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;

namespace SCSettings.Extensions
{
    public static class stringExtensions
    {
        private static readonly Regex _regex = new Regex("[0-9]");

        /// <summary>
        /// Group 1 lazily takes the base, group 2 the digits after an underscore or opening
        /// parenthesis: "MH(3)" gives "MH" and 3, "MH_12" gives "MH" and 12, while "MH3" stays
        /// whole with no number.
        /// </summary>
        private static readonly Regex NumberedSuffixRegex = new Regex(
            @"^(.*?)(?:[_\(](\d+)\)?)?$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly char[] _badC3DNameChars = "<>/\\\":;=|,*?`".ToCharArray();
    
        /// <summary>
        /// bool.TryParse covers "true" and "false" in any case; otherwise "1", "yes" and "y" give
        /// true and any other text gives false. A null value fails TryParse and then throws at
        /// Trim.
        /// </summary>
        public static bool ToBool(this string value)
        {
            if (bool.TryParse(value, out bool boolVal))
            {
                return boolVal;
            }
            else
            {
                var cleanValue = value.Trim();

                if (string.Equals(cleanValue, "1", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(cleanValue, "yes", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(cleanValue, "y", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else if (string.Equals(cleanValue, "0", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(cleanValue, "no", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(cleanValue, "n", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool IsNumberOnly(this string value)
        {
            // IsMatch succeeds if any digit appears anywhere, so "a1" returns true and "abc"
            // false.
            return _regex.IsMatch(value);
        }

        public static string GetUniqueName(this string originalName, HashSet<string> existingNames, StringComparison comparison = StringComparison.Ordinal)
        {
            if (string.IsNullOrWhiteSpace(originalName))
            {
                throw new ArgumentException("Name cannot be null or empty.", nameof(originalName));
            }

            var comparer = StringComparerExtensions.FromComparison(comparison);

            // Membership uses the comparer built from comparison, so with OrdinalIgnoreCase "mh"
            // counts as taken when "MH" exists.
            if (!existingNames.Contains(originalName, comparer))
            {
                return originalName;
            }

            var match = NumberedSuffixRegex.Match(originalName);
            var baseName = match.Groups[1].Value.TrimEnd('_', ' ');
            // int.Parse throws OverflowException for a digit run beyond the int range.
            var currentNumber = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;

            var usesParentheses = false;
            var usesUnderscore = false;
            var maxNumber = currentNumber;

            // Scans every existing name with the same base for the highest number and the suffix
            // style in use; a name like "MHX" passes StartsWith for base "MH" but fails the group
            // 1 check.
            foreach (var name in existingNames)
            {
                if (!name.StartsWith(baseName, comparison))
                    continue;

                var nameMatch = NumberedSuffixRegex.Match(name);
                if (!nameMatch.Success || !string.Equals(nameMatch.Groups[1].Value.TrimEnd('_', ' '), baseName, comparison))
                    continue;

                if (nameMatch.Groups[2].Success)
                {
                    var number = int.Parse(nameMatch.Groups[2].Value);
                    maxNumber = Math.Max(maxNumber, number);

                    // Check format
                    if (name.Contains('(') && name.Contains(')'))
                        usesParentheses = true;
                    if (name.Contains('_') && name.Length > 0 && char.IsDigit(name[name.Length - 1]))
                        usesUnderscore = true;
                }
            }

            var nextNumber = maxNumber + 1;

            while (true)
            {
                // Underscore style is used only when underscores alone were seen, otherwise
                // parentheses. Example: "MH" with {"MH", "MH_3"} gives "MH_4"; "MH(2)" with {"MH",
                // "MH(2)", "MH(5)"} gives "MH(6)".
                var potentialName = (usesParentheses, usesUnderscore) switch
                {
                    (false, true) => $"{baseName}_{nextNumber}",
                    (true, false) => $"{baseName}({nextNumber})",
                    _ => $"{baseName}({nextNumber})",  // Default to parentheses format
                };

                if (!existingNames.Contains(potentialName, comparer))
                    return potentialName;

                nextNumber++;
            }
        }

        public static string ToCleanFileName(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return "";

            var invalidChars = Path.GetInvalidFileNameChars();
            // Splitting on the invalid file name characters and concatenating the pieces removes
            // them, so "a/b.xml" becomes "ab.xml".
            var parts = name.Split(invalidChars);
            return string.Concat(parts);
        }

        public static string ToCleanC3DName(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            var sb = new StringBuilder(name.Length);

            // Keeps every character not found in _badC3DNameChars, in order, so "MH:1" becomes
            // "MH1".
            foreach (char c in name)
            {
                // Skip any character that appears in our invalid list
                if (Array.IndexOf(_badC3DNameChars, c) < 0)
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
    }
}
