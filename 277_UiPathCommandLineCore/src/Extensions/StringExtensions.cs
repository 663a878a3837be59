/*
 * HasContent is false for null, empty or whitespace-only strings.
 */
namespace UiPath.CommandLine.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool HasContent(this string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }
    }
}
