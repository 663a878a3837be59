using System.Globalization;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// A range of pages of an indicated file, zero-based and inclusive at both ends.
    /// </summary>
    internal record FilePageRange(int StartPage, int EndPage)
    {
        /// <summary>
        /// How many pages the range holds.
        /// </summary>
        public int Count => EndPage - StartPage + 1;

        /// <summary>
        /// Reads a range as the user writes it, one-based: "3" or "3-7" (spaces allowed). The result is zero-based;
        /// false only for text of another form: the page order and bounds are the caller's checks.
        /// </summary>
        public static bool TryParse(string text, out FilePageRange range)
        {
            range = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            var parts = text.Split('-');
            if (parts.Length > 2
                || !int.TryParse(parts[0].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var start))
            {
                return false;
            }

            var end = start;
            if (parts.Length == 2 && !int.TryParse(parts[1].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out end))
            {
                return false;
            }

            range = new FilePageRange(start - 1, end - 1);
            return true;
        }
    }
}
