// Stand-in for the NTextCat library's ranked language identifier: own code, written from part 150's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace IvanAkcheurov.NTextCat.Lib
{
    public sealed class LanguageInfo
    {
        public LanguageInfo(string iso639_3)
        {
            Iso639_3 = iso639_3;
        }

        public string Iso639_3 { get; }

        public override string ToString() => Iso639_3;
    }

    /// <summary>
    /// Loads a profile file: &lt;Languages&gt;&lt;Language Iso639_3="eng"&gt;&lt;NGram Text="th" /&gt;...
    /// with each language's n-grams listed from the most to the least frequent.
    /// </summary>
    public sealed class RankedLanguageIdentifierFactory
    {
        public RankedLanguageIdentifier Load(string path)
        {
            var document = XDocument.Load(path);
            var profiles = document.Root.Elements("Language").Select(l => new KeyValuePair<LanguageInfo, IList<string>>(
                new LanguageInfo((string)l.Attribute("Iso639_3")),
                l.Elements("NGram").Select(n => (string)n.Attribute("Text")).ToList()));
            return new RankedLanguageIdentifier(profiles);
        }
    }

    public sealed class RankedLanguageIdentifier
    {
        public const int MaxNGramLength = 3;
        public const int ProfileLength = 300;

        private readonly List<KeyValuePair<LanguageInfo, Dictionary<string, int>>> _profiles;

        public RankedLanguageIdentifier(IEnumerable<KeyValuePair<LanguageInfo, IList<string>>> profiles)
        {
            _profiles = profiles.Select(p => new KeyValuePair<LanguageInfo, Dictionary<string, int>>(
                p.Key,
                p.Value.Take(ProfileLength).Select((gram, rank) => (gram, rank))
                    .GroupBy(g => g.gram).ToDictionary(g => g.Key, g => g.First().rank))).ToList();
        }

        /// <summary>
        /// The languages ordered from the closest profile to the farthest, with their distances; a
        /// text with no letters gives no candidates.
        /// </summary>
        public IEnumerable<Tuple<LanguageInfo, double>> Identify(string text)
        {
            var ranked = RankNGrams(text);
            if (ranked.Count == 0)
                return Enumerable.Empty<Tuple<LanguageInfo, double>>();

            return _profiles
                .Select(p => Tuple.Create(p.Key, (double)Distance(ranked, p.Value)))
                .OrderBy(t => t.Item2)
                .ToList();
        }

        /// <summary>
        /// The text's n-grams (1 to 3 characters of each word padded with spaces), most frequent first.
        /// </summary>
        public static IList<string> RankNGrams(string text)
        {
            var counts = new Dictionary<string, int>();
            var words = (text ?? string.Empty).ToLower(CultureInfo.InvariantCulture)
                .Split(c => !char.IsLetter(c));
            foreach (var word in words.Where(w => w.Length > 0))
            {
                var padded = " " + word + " ";
                for (var length = 1; length <= MaxNGramLength; length++)
                {
                    for (var start = 0; start + length <= padded.Length; start++)
                    {
                        var gram = padded.Substring(start, length);
                        if (gram.Trim().Length == 0)
                            continue;
                        counts.TryGetValue(gram, out var count);
                        counts[gram] = count + 1;
                    }
                }
            }
            return counts.OrderByDescending(c => c.Value).ThenBy(c => c.Key, StringComparer.Ordinal)
                .Select(c => c.Key).Take(ProfileLength).ToList();
        }

        // Out-of-place measure: how far each of the text's n-grams ranks from its place in the
        // language's profile; an n-gram the profile lacks costs the maximum.
        private static int Distance(IList<string> ranked, Dictionary<string, int> profile)
        {
            var distance = 0;
            for (var rank = 0; rank < ranked.Count; rank++)
            {
                distance += profile.TryGetValue(ranked[rank], out var profileRank)
                    ? Math.Abs(profileRank - rank)
                    : ProfileLength;
            }
            return distance;
        }
    }

    internal static class StringSplitExtensions
    {
        public static IEnumerable<string> Split(this string text, Func<char, bool> isSeparator)
        {
            var start = 0;
            for (var i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || isSeparator(text[i]))
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }
        }
    }
}
