/*
 * Decides whether a section of a token document sits in a header or footer band and repeats there
 * across pages. The constructor renders nothing yet; it records, per page number, the non-headline
 * sections that pass the subclass's HasProperPosition test. IsMatch renders a section to lowercase
 * text and, if its position qualifies, accepts it when it looks like a page number, was matched
 * before, or is similar to a candidate on another page. Accepted texts are cached in
 * _foundMatches, so one instance keeps state across all calls for a document.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.HeaderAndFooter
{
    abstract class BaseHeaderAndFooterDetection
    {
        /// <summary>
        /// Keyed by page number and computed once, so FindNewMatch never re-tests positions; each
        /// candidate's text is rendered again on every search.
        /// </summary>
        private readonly ImmutableDictionary<int, ImmutableArray<TokenSection>> _candidateSectionsOnAllPages;
        private readonly TokenDocument _document;

        /// <summary>
        /// Rendered texts already confirmed as repeating; entries are only added, so a later
        /// identical text on any page matches without a search.
        /// </summary>
        private readonly HashSet<string> _foundMatches = new HashSet<string>();

        protected BaseHeaderAndFooterDetection(TokenDocument document)
        {
            _document = document;

            // HasProperPosition is abstract and is reached from this base constructor through
            // IsCandidate, so overrides run before any subclass constructor body and must not rely
            // on subclass fields.
            _candidateSectionsOnAllPages =
                document
                    .Pages
                    .ToImmutableDictionary(
                        p => p.PageNumber,
                        p => p.Sections.Where(s => IsCandidate(s, p)).ToImmutableArray());
        }

        private bool IsCandidate(TokenSection section, TokenPage page)
        {
            return section.Type != SectionType.Headline && HasProperPosition(section, page);
        }

        public bool IsMatch(TokenSection pageSection, int pageNumber)
        {
            if (pageSection.Type == SectionType.Headline)
            {
                return false;
            }

            string pageSectionText = RenderSection(pageSection);

            TokenPage page = _document.Pages[pageNumber];


            if (HasProperPosition(pageSection, page))
            {
                // Page-number-like text is accepted on its own, without needing a similar section
                // elsewhere.
                if (PageNumberDetector.IsPageNumber(pageSectionText) || _foundMatches.Contains(pageSectionText))
                {
                    return true;
                }

                return FindNewMatch(pageNumber, pageSectionText);
            }

            return false;
        }

        protected abstract bool HasProperPosition(TokenSection section, TokenPage page);

        /// <summary>
        /// Compares against candidates from every page except the current one and returns true at
        /// the first similar text, caching it; without another page holding a candidate, nothing
        /// matches.
        /// </summary>
        private bool FindNewMatch(int pageNumber, string pageSectionText)
        {
            int matches = 0;

            foreach (string other in _candidateSectionsOnAllPages.Where(p => p.Key != pageNumber).SelectMany(p => p.Value).Select(RenderSection))
            {
                if (AreSimilar(pageSectionText, other))
                {
                    matches++;
                }

                if (matches >= 1)
                {
                    _foundMatches.Add(pageSectionText);
                    return true;
                }
            }

            return false;
        }

        private static bool AreSimilar(string section, string otherSection)
        {
            // Tolerance is 10% of this text's length, rounded up: 25 characters gives 3, so
            // lengths must differ by at most 2 and the edit distance must be at most 2; 5
            // characters gives 1, which demands an exact match; an empty text gives 0 and is
            // always rejected.
            double maxDifference = Math.Ceiling(section.Length * 0.1);

            if (Math.Abs(section.Length - otherSection.Length) >= maxDifference)
            {
                return false;
            }

            // Texts longer than 100 characters must be identical, which avoids the quadratic
            // distance table.
            if (Math.Max(section.Length, otherSection.Length) > 100)
            {
                return section == otherSection;
            }

            return GetLevenshteinDistance(section, otherSection) < maxDifference;
        }

        /// <summary>
        /// Edit distance by dynamic programming: cell [i, j] holds the fewest insertions, deletions
        /// or substitutions turning the first i characters of first into the first j of second;
        /// memory is (len1 + 1) × (len2 + 1) ints.
        /// </summary>
        public static int GetLevenshteinDistance(string first, string second)
        {
            if (string.IsNullOrEmpty(first))
            {
                return string.IsNullOrEmpty(second) ? 0 : second.Length;
            }

            if (string.IsNullOrEmpty(second))
            {
                return string.IsNullOrEmpty(first) ? 0 : first.Length;
            }

            int len1 = first.Length;
            int len2 = second.Length;

            var column = new int[len1 + 1, len2 + 1];

            for (int i = 0; i <= len1; i++)
            {
                column[i, 0] = i;
            }

            for (int j = 0; j <= len2; j++)
            {
                column[0, j] = j;
            }

            for (int i = 1; i <= len1; i++)
            {
                for (int j = 1; j <= len2; j++)
                {
                    // Substitution costs 0 when the characters are equal and 1 otherwise; one and
                    // two are deletion and insertion.
                    int difference = Convert.ToInt32(first[i - 1] != second[j - 1]);
                    int one = column[i - 1, j] + 1;
                    int two = column[i, j - 1] + 1;
                    int three = column[i - 1, j - 1] + difference;

                    column[i, j] = Math.Min(Math.Min(one, two), three);
                }
            }

            return column[len1, len2];
        }

        /// <summary>
        /// Produces lowercase text with words separated by single spaces and word groups by
        /// newlines; each Remove drops the separator just appended, so no trailing space or newline
        /// remains.
        /// </summary>
        private static string RenderSection(TokenSection section)
        {
            StringBuilder sb = StringBuilderCache.Acquire(16);

            foreach (TokenWordGroup group in section.WordGroups)
            {
                foreach (TokenWord word in group.Words)
                {
                    foreach (Token token in word.Tokens)
                    {
                        sb.Append(Char.ToLowerInvariant(token.Char));
                    }

                    sb.Append(' ');
                }
                sb.Remove(sb.Length - 1, 1);
                sb.Append("\n");
            }
            sb.Remove(sb.Length - "\n".Length, "\n".Length);

            return StringBuilderCache.GetStringAndRelease(sb);
        }
    }
}
