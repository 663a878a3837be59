using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Utils {
    /// <summary>
    /// Turns keywords into one alternation pattern; each keyword matches as a whole word whether or
    /// not its letters are separated by single whitespace.
    /// </summary>
    internal static class KeywordExtractionUtils {
        // We cannot use \b alone for word boundaries because the first letter could be part of a word.
        private const string WordBoundaryRegexBefore = @"(?<=^|\s|$|\b)";
        /// <summary>
        /// Lookarounds consume nothing, so adjacent keyword matches can share a boundary.
        /// </summary>
        private const string WordBoundaryRegexAfter = @"(?=^|\s|$|\b)";

        public static string GetWordBoundaryExpressions(ImmutableArray<string> keywords) {
            // An empty array yields an empty pattern, which matches everywhere.
            return keywords.Select(GetWordBoundaryExpression).Join("|");
        }

        private static string GetWordBoundaryExpression(string keyword) {
            string expressionWithSpaces = GetExpressionWithSpaces(keyword);
            return $"{WordBoundaryRegexBefore}{expressionWithSpaces}{WordBoundaryRegexAfter}";
        }

        /// <summary>
        /// Each character is escaped on its own, so "c#" becomes "c\s?\#" and metacharacters stay
        /// literal.
        /// </summary>
        private static string GetExpressionWithSpaces(string keyword) {
            // This fixes the case where the keyword consists as a space separated string of words, for example: "job title"
            // If we do not apply this, then the joined text "jobtitle" would not be found, because in the regex we would
            // search for "job\s?title" essentially. Parsers that have no single spaces significance would extract the joined
            // text "jobtitle", and removal of single spaces in such case is done with the following replacement. The rest of the
            // spaces become "\s?" which will match the regular words.
            return keyword
                .Replace(" ", string.Empty)
                .Select(c => Regex.Escape(c.ToString()))
                .Join(@"\s?");
        }
    }
}
