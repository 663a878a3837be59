using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TorvaVio.Utils
{
    internal static class StringUtils
    {
        public static string Join(IEnumerable<string> values, string separator)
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
    }
}
