/*
 * Maps a StringComparison value to the matching StringComparer, so code that takes a comparison
 * option can build collection lookups with the same rules.
 */
using System;
using System.Collections.Generic;

namespace SCSettings.Extensions
{
    public static class StringComparerExtensions
    {
        public static IEqualityComparer<string> FromComparison(StringComparison comparison)
        {
            // Each of the six defined members maps to its counterpart; any other value, such as an
            // out-of-range cast, throws ArgumentException naming the parameter.
            return comparison switch
            {
                StringComparison.CurrentCulture => StringComparer.CurrentCulture,
                StringComparison.CurrentCultureIgnoreCase => StringComparer.CurrentCultureIgnoreCase,
                StringComparison.InvariantCulture => StringComparer.InvariantCulture,
                StringComparison.InvariantCultureIgnoreCase => StringComparer.InvariantCultureIgnoreCase,
                StringComparison.Ordinal => StringComparer.Ordinal,
                StringComparison.OrdinalIgnoreCase => StringComparer.OrdinalIgnoreCase,
                _ => throw new ArgumentException($"Unsupported StringComparison: {comparison}", nameof(comparison)),
            };
        }
    }
}
