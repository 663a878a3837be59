/*
 * Extracts candidate keywords from tokenized pages, scores them, and prunes or deduplicates stored
 * keywords for keyword-based document classification. FilterKeywords normalizes each word and
 * drops non-letter tokens and stopwords, counting occurrences per term.
 * ComputeUpdatedKeywordScores then blends a frequency score with a position score. For page
 * ranges, TrimBlankPages filters each page on its own and drops sparse leading and trailing pages,
 * and CombinePageTerms merges what remains. Stopword sets are cached per language in a static
 * dictionary that FilterKeywords fills the first time it meets each language.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;

namespace UiPath.TorvaVio.DocumentClassification.Utils
{
    internal static class KeywordUtils
    {
        /// <summary>
        /// Within this class, DropOldTermsInKeywordVector keeps this many top-scored terms
        /// regardless of their age.
        /// </summary>
        public const int MaxKeywordsForClassification = 256;

        /// <summary>
        /// Position counts twice as much as keyword frequency in ComputeConfidence.
        /// </summary>
        private const float PositionConfidenceWeight = 2f;
        private const float KeywordConfidenceWeight = 1f;
        private const float MaxConfidence = 1f;

        /// <summary>
        /// Keywords and terms whose LastUpdated is more than this many days before now become
        /// candidates for removal.
        /// </summary>
        private const int DaysOfRelevance = 14;
        public const int MinRelevantKeywords = 7;

        /// <summary>
        /// Shared across all calls and keyed case-insensitively by language; each set is loaded
        /// once, including empty ones.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> _stopwords = 
            new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Trimmed only from the ends of a word, so inner punctuation remains and makes the word
        /// fail the all-letters check.
        /// </summary>
        public static readonly char[] PunctuationMarksAndSpace = 
            new[] {'.', ',', ':', '!', '?', ';', '\'', '"', ' ' };

        /// <summary>
        /// Weighted mean (k*1 + p*2) / 3; for example k = 0.6 and p = 0.9 give (0.6 + 1.8) / 3 =
        /// 0.8, and inputs in [0, 1] keep the result in [0, 1].
        /// </summary>
        public static float ComputeConfidence(float keywordConfidence, float positionConfidence)
        {
            return (keywordConfidence * KeywordConfidenceWeight + positionConfidence * PositionConfidenceWeight) /
                   (KeywordConfidenceWeight + PositionConfidenceWeight);
        }

        /// <summary>
        /// Scores each filtered term by its frequency relative to the most frequent term and by how
        /// early its stored word appears after startIndex, measured against documentLength.
        /// </summary>
        public static Dictionary<string, float> ComputeUpdatedKeywordScores(
            int documentLength, 
            ImmutableDictionary<string, TermWithFrequency> filteredWords, int startIndex)
        {
            // The highest count is taken first so that each term's frequency score is relative to
            // it.
            var maxNumberOfOccurrences = filteredWords.Max(w => w.Value.NumberOfOccurrences);

            var result = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
            foreach (var word in filteredWords)
            {
                var keywordConfidence = (float) TermWithScore.ComputeScore(word.Value.NumberOfOccurrences, maxNumberOfOccurrences);

                // The stored word is the first occurrence from FilterKeywords or the earliest one
                // from CombinePageTerms; for example, offset 500 in a 2000-character range gives 1
                // - 0.25 = 0.75.
                var positionConfidence = ComputePositionConfidence(word.Value.TokenizedWord.IndexInText - startIndex, documentLength);

                var overallConfidence = ComputeConfidence(keywordConfidence, positionConfidence);

                result.Add(word.Key, overallConfidence);
            }

            return result;
        }

        /// <summary>
        /// Adds the score of the matching existing term, compared ignoring case, to currentScore,
        /// or returns currentScore unchanged if there is none; SingleOrDefault throws if more than
        /// one entry matches.
        /// </summary>
        public static double GetUpdatedScore(this ImmutableArray<TermWithScore> existingTermsWithScores, string term, double currentScore)
        {
            var existingTerm = existingTermsWithScores.SingleOrDefault(t => 
                string.Equals(t.Term, term, StringComparison.OrdinalIgnoreCase));

            if (existingTerm != null)
            {
                currentScore += existingTerm.Score;
            }

            return currentScore;
        }

        /// <summary>
        /// Each key holds the first word seen for it plus an occurrence count; the stopword
        /// language is chosen separately for each page.
        /// </summary>
        public static async Task<ImmutableDictionary<string, TermWithFrequency>> FilterKeywords(ImmutableArray<TokenizedPage> pages)
        {
            var filteredWords = new Dictionary<string, TermWithFrequency>(StringComparer.OrdinalIgnoreCase);

            foreach (var page in pages)
            {
                var words = page.GetWordsInSections()
                    .Where(w => !string.IsNullOrWhiteSpace(w.Text));

                var language = GetMostCommonLanguage(page);

                foreach (var word in words)
                {
                    // For example, "Invoice:" becomes "invoice", while "e-mail" keeps its hyphen
                    // and is then skipped by the letters-only check, as are words containing
                    // digits.
                    var key = word.Text.ToLowerInvariant().Trim(
                        PunctuationMarksAndSpace);

                    if (string.IsNullOrWhiteSpace(key))
                    {
                        continue;
                    }

                    if (!key.All(char.IsLetter))
                    {
                        continue;
                    }

                    // The stopword list is fetched only the first time a language is seen; an
                    // empty list is still cached, so the provider is not queried again and the
                    // warning is traced once.
                    if (!_stopwords.ContainsKey(language))
                    {
                        var stopwordsList = await StopwordsProvider.GetStopwordForLanguage(language).ConfigureAwait(false);

                        _stopwords[language] = new HashSet<string>(stopwordsList);
                        if (stopwordsList.IsEmpty)
                        {
                            Trace.TraceWarning("KeywordVectorClassifier - no stopwords found for language " + language);
                        }
                    }

                    if (_stopwords[language].Contains(key))
                    {
                        continue;
                    }


                    // Later occurrences only increment the count on the stored entry, so its word
                    // stays the first one seen.
                    if (!filteredWords.ContainsKey(key))
                    {
                        filteredWords.Add(key, new TermWithFrequency(word, 1));
                    }
                    else
                    {
                        filteredWords[key].IncrementNumberOfOccurrences();
                    }
                }
            }

            return filteredWords.ToImmutableDictionary();
        }

        /// <summary>
        /// Linear falloff from 1 at the start to 0 at documentLength, clamped at 0; for example,
        /// offset 3000 of 2000 gives -0.5, which becomes 0.
        /// </summary>
        public static float ComputePositionConfidence(int startIndex, int documentLength)
        {
            return Math.Max(0f, 1f - (float) startIndex / documentLength);
        }

        /// <summary>
        /// Returns the input unchanged below MaxKeywords; otherwise removes keywords not updated
        /// within the relevance window, least confirmed first, until fewer than MaxKeywords remain
        /// or no stale ones are left. For example, with 260 keywords, 10 of them stale, and a
        /// maximum of 256, the 5 least-confirmed stale ones go, leaving 255. Recent keywords are
        /// never removed, so the result can still reach or exceed MaxKeywords.
        /// </summary>
        public static ClassificationInformation DropLeastRelevantKeywords(
            this ClassificationInformation classificationInfo,
            int MaxKeywords)
        {
            if (classificationInfo.Keywords.Length < MaxKeywords)
            {
                // No need to drop anything
                return classificationInfo;
            }

            var now = DateTime.Now;
            var days = TimeSpan.FromDays(DaysOfRelevance);

            // Order by number of times confirmed
            var keywordToRemove = classificationInfo.Keywords
                .Where(k => k.LastUpdated + days < now)
                .OrderBy(k => k.NumberOfTimesConfirmed)
                .ToArray();

            var keywords = classificationInfo.Keywords.ToList();
            for (var i = 0; i < keywordToRemove.Length && keywords.Count >= MaxKeywords; ++i)
            {
                keywords.Remove(keywordToRemove[i]);
            }

            return new ClassificationInformation(classificationInfo.DocumentTypeId, keywords.ToImmutableArray());
        }

        /// <summary>
        /// Keeps the 256 highest-scoring terms whatever their age, and among the rest removes only
        /// those older than the relevance window; the candidates are copied to an array before
        /// terms are removed from the builder.
        /// </summary>
        private static KeywordVector DropOldTermsInKeywordVector(KeywordVector keywordVector)
        {
            var now = DateTime.Now;
            var days = TimeSpan.FromDays(DaysOfRelevance);

            var terms = keywordVector.TermsWithScores.ToBuilder();
            foreach (var keyword in terms
                .OrderByDescending(t => t.Score)
                .Skip(MaxKeywordsForClassification)
                .Where(k => k.LastUpdated + days < now)
                .ToArray())
            {
                terms.Remove(keyword);
            }

            return new KeywordVector(keywordVector.VectorId, keywordVector.DocumentCount, terms.ToImmutable());
        }

        /// <summary>
        /// Prunes both the first-page vector and the document's own terms (the document vector is
        /// passed as a KeywordVector), then rebuilds the vector, taking the parent id, total length
        /// and page count from the input.
        /// </summary>
        private static DocumentKeywordVector DropOldTermsInDocumentKeywordVector(DocumentKeywordVector documentVector)
        {
            var firstPageVector = DropOldTermsInKeywordVector(documentVector.FirstPageVector);
            var documentKeywordVector = DropOldTermsInKeywordVector(documentVector);

            return new DocumentKeywordVector(documentKeywordVector.VectorId, documentVector.ParentVectorId, documentKeywordVector.DocumentCount, 
                documentKeywordVector.TermsWithScores, firstPageVector, 
                documentVector.TotalDocumentLength, documentVector.PageCount);
        }

        /// <summary>
        /// Over the token's text span on its page, collects runs of consecutive words whose box
        /// overlaps any token box at the 0.8 threshold, joining each run with spaces; for example,
        /// the overlap pattern yes, yes, no, yes gives "w0 w1" and "w3".
        /// </summary>
        private static IEnumerable<string> SeparateKeywordsFromExtractedValue(TokenizedDocument document, ValueTokens tokens)
        {
            var documentType = document.Pages[tokens.Page];
            var documentTypeWords = documentType.GetWordGroups(tokens.TextStartIndex, tokens.TextLength);

            var splitWords = new List<string>();
            foreach (var wordGroup in documentTypeWords)
            {
                var words = wordGroup.Words;

                for (var i = 0; i < words.Length;)
                {
                    var overlappingWords = new List<string>();

                    while (i < words.Length && tokens.Boxes.Any(t => t.IsOverlapping(words[i].Box, 0.8)))
                    {
                        overlappingWords.Add(words[i].Text);
                        i += 1;
                    }

                    if (overlappingWords.Any())
                    {
                        splitWords.Add(string.Join(" ", overlappingWords));
                        overlappingWords.Clear();
                    }

                    // Steps past the word that ended the run, or past a word that did not overlap
                    // at all.
                    i += 1;
                }
            }

            return splitWords.ToImmutableArray();
        }

        /// <summary>
        /// Flattens the runs from every token reference of the field into one list.
        /// </summary>
        public static ImmutableArray<string> SeparateKeywordsFromExtractedValue(
            TokenizedDocument document,
            ExtractedValue documentTypeField)
        {
            return documentTypeField.Reference.Tokens
                .SelectMany(t => SeparateKeywordsFromExtractedValue(document, t))
                .ToImmutableArray();
        }

        /// <summary>
        /// The span runs from the first page's start to the end of the last page; pages must be
        /// non-empty and in text order. For example, a first page at 100 and a last page at 900
        /// with length 200 give 1000.
        /// </summary>
        public static int GetLengthForPageRange(this ImmutableArray<TokenizedPage> pages)
        {
            return pages.Last().IndexInText + pages.Last().TextLength - pages.First().IndexInText;
        }

        /// <summary>
        /// Page indices from first to last must all be present, since the indexer is used before
        /// ContainsKey. For example, with minimum 7 and counts 2, 10, 3, 1 for pages 0 to 3, the
        /// front pass removes page 0 and the back pass removes pages 3 and 2, leaving page 1. If
        /// every page is sparse, the result is empty.
        /// </summary>
        public static async Task<ImmutableDictionary<int, ImmutableDictionary<string, TermWithFrequency>>> TrimBlankPages(
            ImmutableArray<TokenizedPage> pages,
            int minRelevantKeywords)
        {
            var pagewiseTerms =
                (await GetPagewiseFilteredKeywords(pages).ConfigureAwait(false))
                .ToBuilder();

            var firstPageIndex = pages.First().PageIndex;
            var lastPageIndex = pages.Last().PageIndex;
            int i;
            for (i = firstPageIndex;
                i < lastPageIndex && pagewiseTerms[i].Count < minRelevantKeywords;
                ++i)
            {
                if (pagewiseTerms.ContainsKey(i))
                {
                    pagewiseTerms.Remove(i);
                }
            }

            // Stops at i so it never indexes a page the front pass already removed.
            for (var j = lastPageIndex;
                j >= i && pagewiseTerms[j].Count < minRelevantKeywords;
                --j)
            {
                if (pagewiseTerms.ContainsKey(j))
                {
                    pagewiseTerms.Remove(j);
                }
            }

            return pagewiseTerms.ToImmutable();
        }
        
        /// <summary>
        /// Filters each page on its own, one after another, keyed by PageIndex; a repeated
        /// PageIndex would make Add throw.
        /// </summary>
        private async static Task<ImmutableDictionary<int, ImmutableDictionary<string, TermWithFrequency>>> GetPagewiseFilteredKeywords(
            ImmutableArray<TokenizedPage> pagesForFiltering)
        {
            var result = new Dictionary<int, ImmutableDictionary<string, TermWithFrequency>>();
            foreach (var page in pagesForFiltering)
            {
                result.Add(
                    page.PageIndex,
                    await FilterKeywords(ImmutableArray.Create(page)).ConfigureAwait(false));
            }

            return result.ToImmutableDictionary();
        }

        /// <summary>
        /// Merges per-page terms by summing counts and keeping the word with the smaller
        /// IndexInText, so position confidence reflects the term's first appearance in the range.
        /// </summary>
        public static ImmutableDictionary<string, TermWithFrequency> CombinePageTerms(
            this ImmutableDictionary<int, ImmutableDictionary<string, TermWithFrequency>> pagewiseTerms)
        {
            var combinedPageTerms = new Dictionary<string, TermWithFrequency>();


            foreach (var keyValue in pagewiseTerms.SelectMany(p => p.Value))
            {
                if (!combinedPageTerms.ContainsKey(keyValue.Key))
                {
                    combinedPageTerms.Add(keyValue.Key, keyValue.Value);
                }
                else
                {
                    var tokenizedWord =
                        combinedPageTerms[keyValue.Key].TokenizedWord.IndexInText <
                        keyValue.Value.TokenizedWord.IndexInText
                            ? combinedPageTerms[keyValue.Key].TokenizedWord
                            : keyValue.Value.TokenizedWord;

                    combinedPageTerms[keyValue.Key] = new TermWithFrequency(tokenizedWord,
                        keyValue.Value.NumberOfOccurrences + combinedPageTerms[keyValue.Key].NumberOfOccurrences);
                }
            }


            return combinedPageTerms.ToImmutableDictionary();
        }

        /// <summary>
        /// Order is ignored and repeats are not counted, so ["a","a","b"] and ["a","b","b"] are
        /// treated as equivalent.
        /// </summary>
        public static bool StringSequencesAreEquivalent(ImmutableArray<string> sequence1, ImmutableArray<string> sequence2)
        {
            return sequence1.Length == sequence2.Length && sequence1.All(s => sequence2.Contains(s, StringComparer.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Builds new Keyword copies with lowercased values and the other fields carried over.
        /// </summary>
        private static List<Keyword> ToLowerValues(IList<Keyword> keywords)
        {
            return keywords.Select(k =>
                new Keyword(k.Values.Select(v => v.ToLowerInvariant()).ToImmutableArray(),
                    k.NumberOfTimesConfirmed, k.Confidence, k.LastUpdated)).ToList();
        }

        /// <summary>
        /// Compares every pair and keeps, of two equivalent keywords, the one confirmed more often,
        /// or the earlier one on a tie. Decrementing j rechecks the element that moved into slot j.
        /// Decrementing i and breaking lets the outer ++i revisit the element that moved into slot
        /// i.
        /// </summary>
        public static List<Keyword> GetDistinctKeywordsToLower(IList<Keyword> keywords)
        {
            var loweredKeywords = ToLowerValues(keywords);

            for (int i = 0; i < loweredKeywords.Count - 1; ++i)
            {
                for (int j = i + 1; j < loweredKeywords.Count; ++j)
                {
                    if (!StringSequencesAreEquivalent(loweredKeywords[i].Values, loweredKeywords[j].Values))
                        continue;

                    if (loweredKeywords[i].NumberOfTimesConfirmed >= loweredKeywords[j].NumberOfTimesConfirmed)
                    {
                        loweredKeywords.RemoveAt(j);
                        j--;
                    }
                    else
                    {
                        loweredKeywords.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }

            return loweredKeywords;
        }

        /// <summary>
        /// Picks the language whose sections cover the most total length, falling back to "eng"
        /// when the page has no sections.
        /// </summary>
        private static string GetMostCommonLanguage(TokenizedPage page)
        {
            return page.Sections
                .GroupBy(s => s.Language)
                .Select(g => new { Language = g.Key, TotalLength = g.Sum(s => s.Length) })
                .OrderByDescending(g => g.TotalLength)
                .FirstOrDefault()?.Language ?? "eng";
        }
    }
}
