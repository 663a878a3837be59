using System.Text.RegularExpressions;

namespace UiPath.Shared.Extensions
{
    /// <summary>
    /// Formatted message texts.
    /// </summary>
    internal static class StringExtensions
    {
        private static readonly Regex s_link = new Regex(@"<a\s[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex s_bold = new Regex(@"</?b>", RegexOptions.IgnoreCase);

        /// <summary>
        /// The text without the markup that a formatted message holds: bold tags go, a link leaves its caption.
        /// </summary>
        public static string CleanFormatting(this string text) =>
            text == null ? null : s_bold.Replace(s_link.Replace(text, "$1"), string.Empty);
    }
}
