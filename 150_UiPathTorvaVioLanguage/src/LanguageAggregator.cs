/*
 * Works out which languages dominate a run of tokenized pages from the language tags on their
 * sections. Each page's sections are grouped by language into fractions of that page's section
 * length. Those fractions are weighted by each page's TextLength and regrouped by code across the
 * pages. Languages are then taken in descending share until their running total reaches 0.8. If
 * that total is never reached, the result is empty.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Language
{
    internal static class LanguageAggregator
    {
        /// <summary>
        /// Threshold for the running share in the final selection: 0.8 means the chosen languages
        /// must together cover at least 80%.
        /// </summary>
        private const float RelevantLanguageTotalPercentage = 0.8f;

        public static ImmutableArray<string> GetRelevantLanguages(ImmutableArray<TokenizedPage> pages)
        {
            return GetRelevantLanguages(pages, 0, pages.Length);
        }

        // Relevant languages are the most frequent ones that together cover at least 80% of the document.
        private static ImmutableArray<string> GetRelevantLanguages(
            ImmutableArray<TokenizedPage> pages, int startPage, int pageCount)
        {
            // The range must lie inside the array, so Skip and Take below see exactly pageCount
            // pages.
            Check.Condition(startPage + pageCount <= pages.Length, "Invalid start page and/or page count");

            return GetRelevantLanguages(ComposeLanguages(pages, startPage, pageCount));
        }

        private static IEnumerable<Language> ComposeLanguages(
            ImmutableArray<TokenizedPage> pages, int startPage, int pageCount)
        {
            var totalLength = 0;
            for (int i = 0; i < pageCount; i++)
            {
                // The sum over the same pages is the denominator for weighting each page's shares.
                totalLength += pages[startPage + i].TextLength;
            }

            foreach (var g in pages.Skip(startPage).Take(pageCount).SelectMany(p =>
                ComposeLanguages(p.Sections).Select(l => (Language: l, p.TextLength))).GroupBy(a => a.Language.Code))
            {
                // This is a length-weighted average of page shares. For example, page A (100
                // chars, all eng) and page B (300 chars, half eng and half fra) give eng (1.0*100
                // + 0.5*300)/400 = 0.625 and fra 150/400 = 0.375. An all-empty range gives 0
                // rather than dividing by zero.
                var percent = totalLength == 0 ? 0 : g.Sum(a => a.Language.PercentOfText * a.TextLength) / totalLength;
                yield return new Language(g.Key, percent);
            }
        }

        /// <summary>
        /// A language code paired with its fraction of text, which is kept between 0 and 1
        /// inclusive.
        /// </summary>
        [DebuggerDisplay("{PercentOfText} {Code}")]
        private struct Language
        {
            public readonly string Code;
            public readonly float PercentOfText;

            public Language(string code, float percent)
            {
                Check.Condition(percent <= 1 && percent >= 0, "percent");

                Code = code;
                PercentOfText = percent;
            }
        }

        private static IEnumerable<Language> ComposeLanguages(ImmutableArray<TokenizedPageSection> sections)
        {
            // Section lengths, not the page's TextLength, set the denominator within a page.
            var totalLength = sections.Sum(s => s.Length);
            // Sections with a null language still form their own group, so their length dilutes
            // the other languages' shares.
            foreach (var g in sections.Select(s => (s.Language, s.Length)).GroupBy(a => a.Language))
            {
                var percent = totalLength == 0 ? 0 : (float)g.Sum(a => a.Length) / totalLength;
                yield return new Language(g.Key, percent);
            }
        }

        private static ImmutableArray<string> GetRelevantLanguages(IEnumerable<Language> languages)
        {
            // Null codes are dropped here, so text without a language counts against reaching the
            // threshold. For example, eng 0.5 and null 0.5 yield an empty result.
            var candidates = languages
                            .Where(l => l.Code != null)
                            .OrderByDescending(l => l.PercentOfText);

            var builder = ImmutableArray.CreateBuilder<string>();
            var total = 0d;

            foreach (var candidate in candidates)
            {
                builder.Add(candidate.Code);
                total += candidate.PercentOfText;

                // With eng 0.6, fra 0.3 and deu 0.1, eng alone gives 0.6. Adding fra gives 0.9, so
                // [eng, fra] is returned and deu is left out.
                if (total >= RelevantLanguageTotalPercentage)
                    return builder.ToImmutable();
            }
            return ImmutableArray<string>.Empty;
        }
    }
}
