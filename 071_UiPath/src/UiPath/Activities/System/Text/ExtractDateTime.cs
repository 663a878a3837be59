using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UiPath.Activities.System.Text
{
    /// <summary>Finds the dates and times written in a text in a given format and culture.</summary>
    public class ExtractDateTime
    {
        private static readonly char[] TrimmedPunctuation = { '.', ',', ';', '(', ')', '[', ']', '"', '\'', '!', '?' };

        /// <summary>
        /// Each run of words that parses exactly in the format is one date, the longest run that
        /// parses at each place, in the order they stand in the text.
        /// </summary>
        public static IEnumerable<DateTime> ExtractDates(string text, string format, CultureInfo culture)
        {
            var results = new List<DateTime>();
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(format))
                return results;
            culture ??= CultureInfo.CurrentCulture;
            var words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var sample = new DateTime(1972, 12, 31, 20, 21, 22).ToString(format, culture);
            var maxWords = sample.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
            for (var i = 0; i < words.Length;)
            {
                var found = false;
                for (var count = Math.Min(maxWords, words.Length - i); count > 0; count--)
                {
                    var candidate = string.Join(" ", words.Skip(i).Take(count));
                    if (TryParse(candidate, format, culture, out var date) || TryParse(candidate.Trim(TrimmedPunctuation), format, culture, out date))
                    {
                        results.Add(date);
                        i += count;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    i++;
            }
            return results;
        }

        private static bool TryParse(string candidate, string format, CultureInfo culture, out DateTime date) =>
            DateTime.TryParseExact(candidate, format, culture, DateTimeStyles.AllowWhiteSpaces, out date);
    }
}
