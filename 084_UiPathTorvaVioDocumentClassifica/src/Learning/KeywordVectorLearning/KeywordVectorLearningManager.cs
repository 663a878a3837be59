/*
 * Learns keyword vectors for document types from human-validated data and saves the whole set back
 * through the keyword vector provider. The public UpdateLearningInformation cuts the tokenized
 * document into one sub-document per validated logical document. For each one, it reads every
 * stored AggregateDocumentKeywordVector, adds a vector for an unseen type id or replaces the
 * stored one with a rescored copy, then saves. Scoring builds a full-document vector and a
 * first-page vector from filtered page terms, merges new scores with old ones and keeps only the
 * top-scoring terms. One semaphore slot is held across the whole loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.DocumentClassification.Classification.KeywordVectorClassification;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.DocumentClassification.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning
{
    internal partial class KeywordVectorLearningManager : IDisposable
    {
        /// <summary>
        /// Upper bounds on the terms kept in a full-document vector (this one) and in a first-page
        /// vector (the next one), applied after sorting by score.
        /// </summary>
        private const int MaxKeywords = 1024;
        private const int MaxKeywordsPerPage = 512;
        private readonly IKeywordVectorProvider _storage;
        private readonly int _minRelevantKeywords;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public KeywordVectorLearningManager(IKeywordVectorProvider storage) : this(storage, 7)
        {
        }

        public KeywordVectorLearningManager(IKeywordVectorProvider storage, int minRelevantKeywords)
        {
            Check.NotNull(storage, nameof(storage));
            Check.Positive(minRelevantKeywords, nameof(minRelevantKeywords));

            _storage = storage;
            _minRelevantKeywords = minRelevantKeywords;
        }

        public async Task<string> UpdateLearningInformation(ImmutableArray<ExtractedData> humanValidatedData, TokenizedDocument document)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            // Only the result of the last save is returned. With an empty input array the loop
            // never runs and null comes back.
            string apiResult = null;
            try
            {
                // Each logical document is learned and saved in turn, so a later document of the
                // same type reads the vector that the earlier one just saved.
                foreach (var extractedData in humanValidatedData)
                {
                    // StartPage is used as a zero-based skip count: a logical document starting at
                    // 2 with 3 pages takes pages at positions 2, 3 and 4.
                    var pages = document.Pages
                        .Skip(extractedData.LogicalDocument.Bounds.StartPage)
                        .Take(extractedData.LogicalDocument.Bounds.PageCount).ToList();
                    // The text length runs from the first page's start offset to the last page's
                    // end. Pages at offset 100 through a last page at 300 of length 80 give 300 +
                    // 80 - 100 = 280. First and Last throw if the bounds select no pages.
                    apiResult = await UpdateLearningInformation(extractedData, new TokenizedDocument(
                        document.DocumentId,
                        document.ContentType,
                        pages.Last().IndexInText + pages.Last().TextLength - pages.First().IndexInText,
                        pages.ToImmutableArray(),
                        document.DocumentMetadata));
                }
                return apiResult;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private async Task<string> UpdateLearningInformation(ExtractedData humanValidatedData, TokenizedDocument document)
        {
            var documentTypeId = humanValidatedData.LogicalDocument.DocumentTypeId;

            var existing = await _storage.GetKeywordVectors().ConfigureAwait(false);
            IList<AggregateDocumentKeywordVector> existingClassificationInfoCollection = new List<AggregateDocumentKeywordVector>(existing);

            if (!existingClassificationInfoCollection.Any())
            {
                existingClassificationInfoCollection = new List<AggregateDocumentKeywordVector>
                {
                    await ComputeScoresForDocumentType(documentTypeId, document, _minRelevantKeywords).ConfigureAwait(false)
                };
            }
            else
            {
                var existingClassificationInfo =
                    existingClassificationInfoCollection.SingleOrDefault(c => c.VectorId == documentTypeId);

                if (existingClassificationInfo == null)
                {
                    existingClassificationInfoCollection.Add(
                        await ComputeScoresForDocumentType(documentTypeId, document, _minRelevantKeywords).ConfigureAwait(false));
                }
                else
                {
                    var updatedClassificationInfo = await ComputeScoresForDocumentType(documentTypeId, document, _minRelevantKeywords,
                        existingVector: existingClassificationInfo).ConfigureAwait(false);
                    existingClassificationInfoCollection.Remove(existingClassificationInfo);
                    existingClassificationInfoCollection.Add(updatedClassificationInfo);
                }
            }

            return await _storage.SaveKeywordVectors(existingClassificationInfoCollection.ToImmutableArray()).ConfigureAwait(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _semaphore?.Dispose();
            }
        }

        private static DocumentKeywordVector ComputeScoresForDocumentVector(string documentTypeId, string parentId,
            ImmutableArray<TokenizedPage> pages,
            ImmutableDictionary<int, ImmutableDictionary<string, TermWithFrequency>> filteredPages,
            int minRelevantKeywords,
            DocumentKeywordVector existingVector = null)
        {
            // The first-page vector takes the type id with the suffix ".FirstPage" and builds on
            // the stored vector's first-page part, if there is one.
            var firstPageVector = ComputeScoresForKeywordVector(documentTypeId + ".FirstPage", pages,
                filteredPages, ClassificationType.FirstPage,
                minRelevantKeywords, existingVector?.FirstPageVector);

            var keywordVector = ComputeScoresForKeywordVector(documentTypeId, pages, filteredPages, ClassificationType.FullDocument,
                minRelevantKeywords, existingVector);

            // Total length accumulates across learned documents, while the page count keeps the
            // largest seen: a stored 3 pages and a new 5-page document give 5.
            long newLength = pages.GetLengthForPageRange();

            if (existingVector != null)
            {
                newLength += existingVector.TotalDocumentLength;
            }

            // The document count comes from the full-document vector.
            return new DocumentKeywordVector(
                documentTypeId, parentId, 
                keywordVector.DocumentCount,
                keywordVector.TermsWithScores,
                firstPageVector, newLength, Math.Max(existingVector?.PageCount ?? 0, pages.Length));
        }

        private static KeywordVector ComputeScoresForKeywordVector(string documentTypeId, ImmutableArray<TokenizedPage> pages,
            ImmutableDictionary<int, ImmutableDictionary<string, TermWithFrequency>> filteredPages,
            ClassificationType classificationType, int minRelevantKeywords, KeywordVector existingVector = null
            )
        {
            var oldVector = existingVector?.TermsWithScores ?? ImmutableArray<TermWithScore>.Empty;
            // Each call counts one more document: a stored count of 4 becomes 5. With no existing
            // vector, null + 1 stays null and ?? supplies 1.
            var documentCount = existingVector?.DocumentCount + 1 ?? 1;

            // First-page scoring uses only the filtered terms of the range's first page, looked up
            // by its PageIndex. Full-document scoring uses the terms combined across all filtered
            // pages.
            var commonKeywordsInPages = classificationType == ClassificationType.FirstPage
                ? filteredPages[pages[0].PageIndex]
                : filteredPages.CombinePageTerms();

            // We skip scoring vectors if too many pages are empty of keywords
            if (commonKeywordsInPages.Count < minRelevantKeywords)
            {
                // With too few terms, the document still counts, but the old scores are kept
                // unchanged.
                return new KeywordVector(documentTypeId, documentCount, oldVector);
            }

            var computedIndexes = KeywordUtils.ComputeUpdatedKeywordScores(
                pages.GetLengthForPageRange(), commonKeywordsInPages, pages[0].IndexInText);
            var newVector = new List<TermWithScore>();

            foreach (var term in commonKeywordsInPages)
            {
                // Every term must have a key in computedIndexes, or the indexer throws. The new
                // weight is combined with any old score through GetUpdatedScore, rounded to two
                // decimals and stamped with the current time.
                var exposedWeight = computedIndexes[term.Key];
                var updatedScore = oldVector.GetUpdatedScore(term.Key, exposedWeight);
                newVector.Add(new TermWithScore(term.Key, Math.Round(updatedScore, 2), DateTime.Now));
            }

            if (existingVector != null)
            {
                // Except relies on TermWithScore equality (term text ignoring case), so rescored
                // terms are dropped from the old list and only untouched old terms are appended
                // after the new ones.
                var restOfOldVector = existingVector.TermsWithScores.Except(newVector);
                newVector = newVector.Concat(restOfOldVector).ToList();
            }

            //Only keep the maximum of N terms which fit in the vector's dimension
            newVector = newVector.OrderByDescending(t => t.Score)
                .Take(Math.Min(classificationType == ClassificationType.FirstPage
                    ? MaxKeywordsPerPage
                    : MaxKeywords, newVector.Count)).ToList();

            return new KeywordVector(documentTypeId, 
                documentCount,
                newVector.ToImmutableArray());
        }
    }
}
