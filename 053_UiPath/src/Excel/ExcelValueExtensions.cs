using System;

namespace UiPath.Excel
{
    /// <summary>
    /// Quickhandle extensions over ExcelValue
    /// </summary>
    public static class ExcelValueExtensions
    {
        /// <summary>
        /// Determines whether the beginning of the current instance matches the specified string
        /// </summary>
        /// <param name="source">A value or null</param>
        /// <param name="value">The string to compare to the beginning of this instance</param>
        /// <returns>true if value matches the beginning of the source; otherwise, false.</returns>
        public static bool StartsWith(this ExcelValue source, string value)
        {
            // A null source and a source whose StringValue is null are treated alike: neither can
            // match, so the answer is false.
            if (source?.StringValue == null)
            {
                return false;
            }

            // A null value never matches, so the string call never gets a null argument. The
            // comparison uses the current culture.
            return value != null && source.StringValue.StartsWith(value);
        }

        /// <summary>
        /// Determines whether the end of the current instance matches the specified string
        /// </summary>
        /// <param name="source">A value or null</param>
        /// <param name="value">The string to compare to the end of this instance</param>
        /// <returns>true if value matches the end of the source; otherwise, false.</returns>
        public static bool EndsWith(this ExcelValue source, string value)
        {
            if (source?.StringValue == null)
            {
                return false;
            }

            // Same null rules as StartsWith: a null value gives false rather than throwing.
            return value != null && source.StringValue.EndsWith(value);
        }

        /// <summary>
        /// Determines whether the current instance contains the specified string
        /// </summary>
        /// <param name="source">A value or null</param>
        /// <param name="value">The string to find in this instance</param>
        /// <returns>true if value is found in the source; otherwise, false.</returns>
        public static bool Contains(this ExcelValue source, string value)
        {
            if (source?.StringValue == null)
            {
                return false;
            }

            // A null value gives false. An empty value matches any non-null StringValue.
            return value != null && source.StringValue.Contains(value);
        }
    }
}
