using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    /// <summary>
    /// Finds dates in a line of text, whether written with digits ("12/03/2020", "12.03.2020",
    /// "2020-03-12") or with a month name ("March 12, 2020", "12 Mar 2020"), so that the pieces a
    /// date was split into can be merged into one word.
    /// </summary>
    internal static class DateRegex
    {
        private const string Month = @"(?:jan(?:uary)?|feb(?:ruary)?|mar(?:ch)?|apr(?:il)?|may|june?|july?|aug(?:ust)?|sep(?:t(?:ember)?)?|oct(?:ober)?|nov(?:ember)?|dec(?:ember)?)\.?";

        private static readonly Regex s_dates = new Regex(
            @"\b(?:\d{1,2}\s?[/.\-]\s?\d{1,2}\s?[/.\-]\s?(?:\d{4}|\d{2})" +
            @"|\d{4}\s?[/.\-]\s?\d{1,2}\s?[/.\-]\s?\d{1,2}" +
            @"|" + Month + @"\s+\d{1,2}(?:st|nd|rd|th)?\s?,?\s*\d{4}" +
            @"|\d{1,2}(?:st|nd|rd|th)?\s+" + Month + @"\s?,?\s*\d{4})\b",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        public static IEnumerable<Match> GetMatches(string text)
        {
            return s_dates.Matches(text ?? string.Empty).Cast<Match>();
        }
    }
}
