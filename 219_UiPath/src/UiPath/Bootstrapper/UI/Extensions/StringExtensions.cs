/*
 * A case-insensitive wildcard match in which "*" stands for one or more non-dot characters. For
 * example, "*.com" matches "a.com" but not "a.b.com".
 */
using System.Text.RegularExpressions;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public static class StringExtensions
    {
        public static bool Like(this string input, string pattern) => Regex.IsMatch(input, WildcardStringToRegex(pattern), RegexOptions.IgnoreCase);

        private static string WildcardStringToRegex(string value) => '^' + Regex.Escape(value).Replace(@"\*", "[^\\.]+") + '$';
    }
}
