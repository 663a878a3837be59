/*
 * Recognises text that looks like a page number with one compiled, case-insensitive regex made of
 * five anchored alternatives.
 */
using System.Text.RegularExpressions;

namespace UiPath.TorvaVio.Digitization.Tokenization.HeaderAndFooter
{
    static class PageNumberDetector
    {
        /// <summary>
        /// Matches forms such as "3", "page 3", "3 of 10", "3/10" and "3-10".
        /// </summary>
        private const string PageNumber = @"^(?:page\s*)?[0-9]+(?:\s*(?:[-,/]|of)\s*[0-9]+)?$";
        private const string PageNumberBetweenDashes = @"^-\s*[0-9]+\s*-$";
        private const string NumberBeforePage = @"^[0-9]+\s*\|\s*page$";
        /// <summary>
        /// Every part is optional, so this alternative also matches an empty string.
        /// </summary>
        private const string RomanNumerals = @"^M{0,4}(?:CM|CD|D?C{0,3})(?:XC|XL|L?X{0,3})(?:IX|IV|V?I{0,3})$";
        /// <summary>
        /// Matches forms such as "a-12" or "b - 3", with at most one whitespace on each side of the
        /// dash.
        /// </summary>
        private const string LetterDashNumber = @"^[a-z]\s?-\s?[0-9]+$";

        private static readonly Regex s_regex = new Regex(
            $"{PageNumber}|{PageNumberBetweenDashes}|{NumberBeforePage}|{RomanNumerals}|{LetterDashNumber}",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static bool IsPageNumber(string text) => s_regex.IsMatch(text);
    }
}
