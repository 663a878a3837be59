using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP.Helpers
{
    /// <summary>
    /// Tells whether a word that ends with a period is an abbreviation, so that the period does
    /// not end a sentence: a common abbreviation (ignoring case), a single-letter initial ("J."),
    /// or letters separated by periods ("U.S.", "e.g.").
    /// </summary>
    internal static class AbbreviationDetector
    {
        private static readonly HashSet<string> s_commonAbbreviations = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "mr.", "mrs.", "ms.", "dr.", "prof.", "sr.", "jr.", "st.", "no.", "nr.", "vs.", "etc.", "inc.", "ltd.",
            "co.", "corp.", "dept.", "fig.", "approx.", "apt.", "ave.", "est.", "tel.", "jan.", "feb.", "mar.",
            "apr.", "jun.", "jul.", "aug.", "sep.", "sept.", "oct.", "nov.", "dec."
        };

        public static bool IsAbbreviation(string word)
        {
            if (string.IsNullOrEmpty(word) || word[word.Length - 1] != '.')
            {
                return false;
            }

            if (s_commonAbbreviations.Contains(word))
            {
                return true;
            }

            var parts = word.TrimEnd('.').Split('.');
            return parts.All(p => p.Length == 1 && char.IsLetter(p[0]));
        }
    }
}
