/*
 * Appends non-empty text and puts the separator only between pieces, never before the first; null
 * or empty text adds nothing.
 */
using System.Text;

namespace WpfHook.Scraping
{
    internal static class ScrapeExtensions
    {
        public static void AddSeparatorAndText(this StringBuilder sb, string separator, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (0 < sb.Length)
                    sb.Append(separator);
                sb.Append(text);
            }
        }
    }
}
