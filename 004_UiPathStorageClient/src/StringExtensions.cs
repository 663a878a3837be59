namespace UiPath.Storage.Client
{
    /// <summary>
    /// Simple utility helper to cleanup or concatenate strings without worrying about space and
    /// nulls.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Ensures that the suffix is appended to the input string, if not already.
        /// </summary>
        /// <param name="value">Value to modify.</param>
        /// <param name="ending">Suffix to append or leave as is.</param>
        /// <returns>The newly fixed string.</returns>
        public static string EnsureEndsWith(this string value, char ending)
        {
            value = (value ?? string.Empty).Trim();
            // Null or whitespace input returns an empty string with no suffix added.
            if (value.Length == 0) return value;
            return (value[value.Length - 1] == ending) ? (value) : (value + ending);
        }

        /// <summary>
        /// Joins two strings with exactly one separator at the joint, after trimming whitespace.
        /// When either part is blank, the other is returned as it is. For example, "a/" and "/b"
        /// with '/' give "a/b".
        /// </summary>
        public static string ConcatSkipWhiteSpace(this string first, string second, char separator)
        {
            first = (first ?? string.Empty).Trim();
            second = (second ?? string.Empty).Trim();

            if (first.Length == 0) return second;
            if (second.Length == 0) return first;

            return first.TrimEnd(separator) + separator + second.TrimStart(separator);
        }
    }
}
