using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TorvaVio.Utils
{
    internal static class StringUtils
    {
        public static string Join(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }

        /// <summary>
        /// True when any of the values equals the value, ignoring case.
        /// </summary>
        public static bool CaseInsensitiveContains(this IEnumerable<string> values, string value)
        {
            return values.Contains(value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The form in which strings are compared without regard to case.
        /// </summary>
        public static string ToCaseInsensitive(this string value)
        {
            return value?.ToLowerInvariant();
        }

        /// <summary>
        /// The Levenshtein distance (insertions, deletions and substitutions, each counting one)
        /// between the two strings, ignoring case.
        /// </summary>
        public static int CaseInsensitiveLevenshtein(this string source, string target)
        {
            source = source.ToCaseInsensitive() ?? string.Empty;
            target = target.ToCaseInsensitive() ?? string.Empty;

            var previous = new int[target.Length + 1];
            var current = new int[target.Length + 1];
            for (var j = 0; j <= target.Length; j++)
            {
                previous[j] = j;
            }

            for (var i = 1; i <= source.Length; i++)
            {
                current[0] = i;
                for (var j = 1; j <= target.Length; j++)
                {
                    var substitution = previous[j - 1] + (source[i - 1] == target[j - 1] ? 0 : 1);
                    current[j] = Math.Min(Math.Min(previous[j] + 1, current[j - 1] + 1), substitution);
                }

                var swap = previous;
                previous = current;
                current = swap;
            }

            return previous[target.Length];
        }
    }
}
