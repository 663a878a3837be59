using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Search
{
    /// <summary>
    /// Fuzzy comparison of a search text with the texts of a result: each word searched is compared with the
    /// text's words (a word that starts with it matches fully, else their Jaro-Winkler similarity counts).
    /// </summary>
    public static class FuzzySearch
    {
        private static readonly char[] s_searchSeparators = { ' ', '\t', '\r', '\n' };

        /// <summary>
        /// Whether the text matches the search: a text that holds the search text matches fully (weight 1); else
        /// every word searched must come to <paramref name="fuzzyMatchThreshold"/> with one of the text's words,
        /// and their mean to <paramref name="minMatch"/>. The weight is that mean.
        /// </summary>
        public static bool IsFuzzyEqual(this string text, string search, out double weight, SearchOptions options,
            double minMatch = 0.89, double fuzzyMatchThreshold = 0.8)
        {
            weight = 0;
            if (string.IsNullOrWhiteSpace(text) || string.IsNullOrWhiteSpace(search))
            {
                return false;
            }

            if (text.IndexOf(search.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                weight = 1;
                return true;
            }

            if (options == SearchOptions.SearchIsContains)
            {
                return false;
            }

            var words = SplitWords(text);
            var terms = search.Split(s_searchSeparators, StringSplitOptions.RemoveEmptyEntries);
            var allTermsMatch = true;
            var total = 0d;
            foreach (var term in terms)
            {
                var best = words.Count == 0 ? 0 : words.Max(word => word.StartsWith(term, StringComparison.OrdinalIgnoreCase) ? 1 : JaroWinkler.RateSimilarity(word, term));
                allTermsMatch &= best >= fuzzyMatchThreshold;
                total += best;
            }

            weight = total / terms.Length;
            return allTermsMatch && weight >= minMatch;
        }

        /// <summary>
        /// Whether any of the texts matches its search (<see cref="IsFuzzyEqual"/>); the relevance is the best weight,
        /// halved for the texts that are not main ones (a description), which <see cref="SearchOptions.DescriptionNotSupported"/>
        /// leaves out.
        /// </summary>
        public static bool HasFuzzyMatch((string Text, string Search, bool IsMain)[] items, out double relevance, SearchOptions options,
            double minMatch = 0.89, double fuzzyMatchThreshold = 0.8)
        {
            relevance = 0;
            var matched = false;
            foreach (var (text, search, isMain) in items ?? Array.Empty<(string, string, bool)>())
            {
                if (!isMain && options == SearchOptions.DescriptionNotSupported)
                {
                    continue;
                }

                if (IsFuzzyEqual(text, search, out var weight, options, minMatch, fuzzyMatchThreshold))
                {
                    matched = true;
                    relevance = Math.Max(relevance, isMain ? weight : weight / 2);
                }
            }

            return matched;
        }

        private static List<string> SplitWords(string text)
        {
            var words = new List<string>();
            var start = -1;
            for (var i = 0; i <= text.Length; i++)
            {
                var isWordChar = i < text.Length && char.IsLetterOrDigit(text[i]);
                if (isWordChar && start < 0)
                {
                    start = i;
                }
                else if (!isWordChar && start >= 0)
                {
                    words.Add(text.Substring(start, i - start));
                    start = -1;
                }
            }

            return words;
        }
    }

    /// <summary>The line of a text that a search matched, cut to its neighbourhood with ellipses.</summary>
    public static class TextSearchUtils
    {
        private const int MaxLineLength = 80;
        private const string Ellipsis = "...";

        /// <summary>
        /// The first line that holds the search text (case aside), else the first line; a line longer than 80
        /// characters is cut around the match, with "..." where it was cut.
        /// </summary>
        public static string GetMatchLineWithEllipsis(string search, string text, SearchOptions options)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var lines = text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            var trimmedSearch = search?.Trim() ?? string.Empty;
            var line = lines.FirstOrDefault(l => trimmedSearch.Length > 0 && l.IndexOf(trimmedSearch, StringComparison.OrdinalIgnoreCase) >= 0);
            var matchIndex = line == null ? 0 : line.IndexOf(trimmedSearch, StringComparison.OrdinalIgnoreCase);
            line = (line ?? lines[0]).Trim();
            matchIndex = Math.Max(0, Math.Min(matchIndex, line.Length));
            var cutBefore = lines.Length > 1 && line != lines[0].Trim();
            var cutAfter = lines.Length > 1 && line != lines[lines.Length - 1].Trim();
            if (line.Length > MaxLineLength)
            {
                var start = Math.Max(0, Math.Min(matchIndex - MaxLineLength / 2, line.Length - MaxLineLength));
                cutBefore |= start > 0;
                cutAfter |= start + MaxLineLength < line.Length;
                line = line.Substring(start, MaxLineLength);
            }

            return (cutBefore ? Ellipsis : string.Empty) + line + (cutAfter ? Ellipsis : string.Empty);
        }
    }

    public static class SearchExtensions
    {
        /// <summary>The file's path relative to the project's folder (the path as given when it lies elsewhere).</summary>
        public static string GetResultDescriptionFilePath(string filePath, string projectRootPath)
        {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(projectRootPath))
            {
                return filePath;
            }

            var root = projectRootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var normalized = filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            var normalizedRoot = root.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            return normalized.StartsWith(normalizedRoot, StringComparison.OrdinalIgnoreCase)
                ? normalized.Substring(normalizedRoot.Length)
                : filePath;
        }

        /// <summary>A property's result name: its display name and the matched text (else its whole expression).</summary>
        public static string FormatPropertyResultName(string displayName, string expression, string match)
        {
            return $"{displayName}: {(string.IsNullOrEmpty(match) ? expression : match)}";
        }
    }

    public static class SearchResultHelpers
    {
        /// <summary>
        /// The candidates whose name matches the search (<see cref="FuzzySearch.IsFuzzyEqual"/>) and whose tags hold
        /// one of the tags given (none given: every candidate), best first; each is marked as the location's result.
        /// </summary>
        public static IEnumerable<T> GetFuzzyMatches<T>(string search, SearchOptions options, string[] tags, string locationId, IEnumerable<T> candidates)
            where T : SearchResult
        {
            var matches = new List<(T Result, double Weight)>();
            foreach (var candidate in candidates ?? Enumerable.Empty<T>())
            {
                if (tags != null && tags.Length > 0 && !(candidate.Tags ?? Array.Empty<string>()).Intersect(tags, StringComparer.OrdinalIgnoreCase).Any())
                {
                    continue;
                }

                if (FuzzySearch.IsFuzzyEqual(candidate.Name, search, out var weight, options))
                {
                    candidate.LocationId = locationId;
                    matches.Add((candidate, weight));
                }
            }

            return matches.OrderByDescending(m => m.Weight).Select(m => m.Result).ToList();
        }

        /// <summary>The result whose id is the one given; null when none is.</summary>
        public static T GetResultById<T>(string id, IEnumerable<T> results) where T : SearchResult
        {
            return results?.FirstOrDefault(r => r.Id?.Id == id);
        }
    }
}
