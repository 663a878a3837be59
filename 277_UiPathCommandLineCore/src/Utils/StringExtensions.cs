namespace UiPath.CommandLine.Core.Utils
{
    using System.Collections.Generic;

    using Shared;

    /// <summary>
    /// Class containing extensions methods for string
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Wraps a string with the text ``
        /// </summary>
        /// <param name="s">The string to wrap</param>
        /// <returns></returns>
        public static string WrapPii(this string s)
        {
            // Null or empty input gives an empty string, not a pair of bare markers.
            if (s.IsNullOrEmpty())
            {
                return string.Empty;
            }

            return "``" + s + "``";
        }

        /// <summary>
        /// Trim all line endings in front and back
        /// For example "\r\nFirst\nSecond\nThird\n\r" will be "First\nSecond\nThird"
        /// </summary>
        /// <param name="s">The string to process</param>
        /// <returns></returns>
        public static string TrimLineEndingsInFrontAndBack(this string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                // Each kind is processed in this order, and at most one occurrence of it is
                // removed at each end. Repeated line breaks at an end are not all trimmed.
                var allLineEndingsToTrim = new List<string>
                {
                    "\r\n",

                    // CRLF - windows, DOS
                    "\n",
                    // LF - linux
                    "\r",// CR  - mac
                };

                allLineEndingsToTrim.ForEach(
                    x =>
                    {
                        s = s.ReplaceFirstOrLastOccurrence(x, string.Empty);
                        s = s.ReplaceFirstOrLastOccurrence(x, string.Empty, false);
                    });
            }

            return s;
        }

        /// <summary>
        /// Extension method that allows only the first or last occurrence of a string to be replaced.
        /// </summary>
        /// <param name="source">The string on which to apply the change.</param>
        /// <param name="find">The string to replace.</param>
        /// <param name="replace">The new string.</param>
        /// <param name="firstOccurence">Switch for first or last occurrence replacement</param>
        /// <returns>The source string with the one exception.</returns>
        public static string ReplaceFirstOrLastOccurrence(this string source, string find, string replace, bool firstOccurence = true)
        {
            var place = firstOccurence ? source.IndexOf(find) : source.LastIndexOf(find);
            // Replacement happens only when find sits exactly at the start (first) or end (last).
            // A match anywhere else leaves source unchanged.
            var valid = firstOccurence ? source.StartsWith(find) : source.EndsWith(find);
            return place == -1 || !valid ? source : source.Remove(place, find.Length).Insert(place, replace);
        }
    }
}
