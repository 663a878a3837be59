/*
 * Splits a tokenized document's pages into consecutive groups and labels each group with a
 * document type by comparing keyword vectors. ReadDocTypeInformation loads the stored vectors for
 * the configured types, and FindDocumentTypes scores one page against every vector (the
 * whole-document or first-page variant) as a distance between normalized keyword vectors, sorted
 * ascending. ExtractDocumentTypes walks the pages in order: it seeds a group from the first page
 * that matches anything, then appends pages while PageIsPartOfCurrentDocument prefers continuing
 * over starting anew. It then trims trailing unmatched pages and emits one DocumentTypeDataPoint
 * per group, with a confidence taken from the seed page's distance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.DocumentClassification.Classification.KeywordClassification;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.DocumentClassification.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Classification.KeywordVectorClassification
{
    /// <summary>
    ///     Performs a classification over the documents in a given tokenized document based on an existing vector of keywords
    /// </summary>
    internal class VectorSpaceClassifier : BaseDocumentClassifier
    {
        /// <summary>
        /// Slack allowed when comparing a page's distance as a continuation with its distance as a
        /// new first page, while the group is still below the expected page count and the best
        /// new-start type is the group's own type.
        /// </summary>
        private const double SameTypeDistanceTolerance = 0.4;
        /// <summary>
        /// Smaller slack for the same comparison when the best new-start type differs from the
        /// group's type, so switching types is easier than splitting a same-type run.
        /// </summary>
        private const double DifferentTypeDistanceTolerance = 0.15;
        /// <summary>
        /// Once the group has reached its expected page count, continuing must beat starting a new
        /// document by this margin instead of getting slack.
        /// </summary>
        private const double DocLengthExceededDistanceTolerance = 0.05;
        /// <summary>
        /// Distance above which a match is too weak: a seed page this far away is dropped, and a
        /// following page this far away as a first page is treated as ignorable.
        /// </summary>
        private const double MaxAllowedDistance = 1.2;

        private readonly IKeywordVectorProvider _storage;
        private readonly ImmutableArray<string> _documentTypes;
        /// <summary>
        /// Used twice: as the minimum number of filtered keywords a page needs before it is scored
        /// at all, and as the cap on matched words kept per result for the extracted value.
        /// </summary>
        private readonly int _minRelevantKeywords;

        /// <summary>
        ///     Initializes a new instance of the <see cref="VectorSpaceClassifier" /> class.
        /// </summary>
        /// <param name="storage">The storage that contains all the existing document types vectors</param>
        /// <param name="documentTypes">The document types to be considered for classification</param>
        public VectorSpaceClassifier(IKeywordVectorProvider storage, ImmutableArray<string> documentTypes)
            : this(storage, documentTypes, minRelevantKeywords: 7)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="VectorSpaceClassifier" /> class.
        ///     This is the same constructor as the normal one, only that the minimum number of keywords is configurable as well.
        /// </summary>
        /// <param name="storage">The storage that contains all the existing document types vectors</param>
        /// <param name="documentTypes">The document types to be considered for classification</param>
        public VectorSpaceClassifier(IKeywordVectorProvider storage, ImmutableArray<string> documentTypes, int minRelevantKeywords)
        {
            Check.NotNull(storage, nameof(storage));
            Check.NotEmpty(documentTypes, nameof(documentTypes));
            Check.Positive(minRelevantKeywords, nameof(minRelevantKeywords));

            _storage = storage;
            _documentTypes = documentTypes;
            _minRelevantKeywords = minRelevantKeywords;
        }

        /// <summary>
        ///     Extract the document types from the tokenized document.
        /// </summary>
        /// <param name="document">The document for which to extract the document types</param>
        /// <returns>An <see cref="ImmutableArray{T}" /> containing the extracted document types</returns>
        public async Task<ImmutableArray<DocumentTypeDataPoint>> ExtractDocumentTypes(TokenizedDocument document, OperationContext context)
        {
            // Each aggregate is flattened to its individual keyword vectors so every one is scored
            // on its own; results identify their type through ParentVectorId.
            var docTypeInformation = (await ReadDocTypeInformation(_documentTypes, _storage, context).ConfigureAwait(continueOnCapturedContext: false))
                                    .SelectMany(d => d.DocumentKeywordVectors).ToImmutableArray();
            if (docTypeInformation.IsDefaultOrEmpty)
            {
                return ImmutableArray<DocumentTypeDataPoint>.Empty;
            }

            var results = new List<DocumentTypeDataPoint>();
            var remainingPages = document.Pages.ToList();

            while (remainingPages.Any())
            {
                var currentDoc = new List<TokenizedPage>();
                DocumentTypeWithPageCount currentDocType = null;
                TokenizedPage lastProcessedPage = null;

                // Pages popped here that get no match (too few keywords) are not added to any
                // group and never appear in the results.
                while (remainingPages.Any() && currentDocType == null)
                {
                    lastProcessedPage = remainingPages.First();
                    remainingPages.RemoveAt(0);

                    var docTypeAsFirstPage = await GetBestPageMatchAsFirstPage(docTypeInformation, lastProcessedPage, context).ConfigureAwait(continueOnCapturedContext: false);

                    currentDocType = docTypeAsFirstPage;
                }

                if (currentDocType != null)
                {
                    currentDoc.Add(lastProcessedPage);

                    // A seed that is too far from every type is discarded: continue starts a fresh
                    // group, so this page is dropped.
                    if (currentDocType.DistanceFromCentroid > MaxAllowedDistance)
                    {
                        continue;
                    }
                }

                // If the seed was the last page, the group is that single page.
                if (!remainingPages.Any())
                {
                    if (currentDocType == null) break;

                    results.Add(CreateDocumentTypeDataPoint(document,
                                                            currentDoc.ToImmutableArray(),
                                                            CreateDummyExtractedValue(document,
                                                                                      currentDocType.TokenizedWords,
                                                                                      currentDoc.ToImmutableArray(),
                                                                                      ComputeConfidenceFromDistance(currentDocType.DistanceFromCentroid)),
                                                            currentDocType.DocumentTypeId));
                    break;
                }

                var currentPage = remainingPages.First();
                DocumentTypeWithPageCount currentPageType = null;
                DocumentTypeWithPageCount currentPageTypeAsFirstPage = null;
                // The continuation score is computed from the text position of the group's first
                // page, while the new-start score below uses the page's own position.
                currentPageType = await MatchPageToCurrentDocumentType(currentDoc[0].IndexInText, docTypeInformation, currentPage, currentDocType, context).ConfigureAwait(false);
                currentPageTypeAsFirstPage = await GetBestPageMatchAsFirstPage(docTypeInformation, currentPage, context).ConfigureAwait(false);

                var ignoredPages = new HashSet<int>();

                // An ignored page still joins the group, because PageIsPartOfCurrentDocument
                // returns true for it, but it is remembered so it can be trimmed off the end.
                if (PageShouldBeIgnored(currentPageType, currentPageTypeAsFirstPage))
                {
                    ignoredPages.Add(currentPage.PageIndex);
                }

                // When this loop stops because a page fits better as a new start, that page stays
                // at the front of remainingPages and becomes the next seed candidate.
                while (remainingPages.Any() && PageIsPartOfCurrentDocument(currentDocType, currentPageType, currentPageTypeAsFirstPage, currentDoc, currentDocType.ExpectedPageCount))
                {
                    currentDoc.Add(currentPage);
                    remainingPages.RemoveAt(0);

                    if (!remainingPages.Any())
                    {
                        break;
                    }

                    currentPage = remainingPages.First();
                    currentPageType = await MatchPageToCurrentDocumentType(currentDoc[0].IndexInText, docTypeInformation, currentPage, currentDocType, context).ConfigureAwait(false);
                    currentPageTypeAsFirstPage = await GetBestPageMatchAsFirstPage(docTypeInformation, currentPage, context).ConfigureAwait(false);

                    if (PageShouldBeIgnored(currentPageType, currentPageTypeAsFirstPage))
                    {
                        ignoredPages.Add(currentPage.PageIndex);
                    }
                }

                // Drops trailing ignored pages only while the group is longer than expected.
                // Example: expected 2 with pages A, B, C(ignored), D(ignored) removes D then C; a
                // non-ignored last page stops the trim. Trimmed pages are not reprocessed.
                for (var i = currentDoc.Count - 1; i >= 0 && currentDoc.Count > currentDocType.ExpectedPageCount; i--)
                {
                    if (!ignoredPages.Contains(currentDoc[i].PageIndex))
                    {
                        break;
                    }

                    currentDoc.RemoveAt(i);
                }

                if (currentDoc.Any())
                {
                    results.Add(CreateDocumentTypeDataPoint(document, currentDoc.ToImmutableArray(),
                                                            CreateDummyExtractedValue(document, currentDocType.TokenizedWords, currentDoc.ToImmutableArray(),
                                                                                      ComputeConfidenceFromDistance(currentDocType.DistanceFromCentroid)),
                                                            currentDocType.DocumentTypeId));
                }

                lastProcessedPage = null;
            }

            return results.ToImmutableArray();
        }

        /// <summary>
        /// A page is ignorable when it has too few keywords to be scored, when no continuation
        /// match was found for it, or when even its best first-page match is beyond
        /// MaxAllowedDistance.
        /// </summary>
        private bool PageShouldBeIgnored(DocumentTypeWithPageCount newPageType, DocumentTypeWithPageCount newPageTypeAsFirstPage)
        {
            return newPageType == null || newPageTypeAsFirstPage == null || newPageTypeAsFirstPage.DistanceFromCentroid > MaxAllowedDistance;
        }

        /// <summary>
        /// Compares how well the page continues the current type against how well it would start a
        /// new document. Example: continuation 0.9 and new-start 0.6 of the same type gives 0.9 −
        /// 0.4 = 0.5 &lt; 0.6, so the page continues. With a different type, 0.9 − 0.15 = 0.75 is
        /// not below 0.6, so a new group starts.
        /// </summary>
        private bool PageIsPartOfCurrentDocument(DocumentTypeWithPageCount currentDocType, DocumentTypeWithPageCount newPageType,
                                                 DocumentTypeWithPageCount newPageTypeAsFirstPage, List<TokenizedPage> currentDoc, int expectedPageCount)
        {
            if (PageShouldBeIgnored(newPageType, newPageTypeAsFirstPage))
            {
                return true;
            }

            if (currentDoc.Count < expectedPageCount)
            {
                if (string.Equals(newPageTypeAsFirstPage.DocumentTypeId, currentDocType.DocumentTypeId, StringComparison.OrdinalIgnoreCase))
                {
                    return newPageType.DistanceFromCentroid - SameTypeDistanceTolerance < newPageTypeAsFirstPage.DistanceFromCentroid;
                }

                return newPageType.DistanceFromCentroid - DifferentTypeDistanceTolerance < newPageTypeAsFirstPage.DistanceFromCentroid;
            }

            // Past the expected length, 0.9 + 0.05 = 0.95 against a new-start 0.6 ends the group.
            return newPageType.DistanceFromCentroid + DocLengthExceededDistanceTolerance < newPageTypeAsFirstPage.DistanceFromCentroid;
        }

        /// <summary>
        /// Scores the page as part of a whole document starting at startIndex and returns the entry
        /// equal to the group's type, or null when the page has too few keywords.
        /// </summary>
        private async Task<DocumentTypeWithPageCount> MatchPageToCurrentDocumentType(int startIndex, ImmutableArray<DocumentKeywordVector> docTypeInformation, TokenizedPage page, DocumentTypeWithPageCount docType, OperationContext context)
        {
            var documentMatch = await FindDocumentTypes(startIndex, page, ClassificationType.FullDocument, docTypeInformation, context.CancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            return documentMatch.SingleOrDefault(t => t.Equals(docType));
        }

        /// <summary>
        /// Both lookups apply the same keyword threshold, so they are null together; otherwise the
        /// smaller distance wins, and a tie goes to the whole-document match.
        /// </summary>
        private async Task<DocumentTypeWithPageCount> GetBestPageMatchAsFirstPage(ImmutableArray<DocumentKeywordVector> docTypeInformation, TokenizedPage newPage, OperationContext context)
        {
            var asFirstPage = await FindDocumentType(newPage.IndexInText, newPage, ClassificationType.FirstPage, docTypeInformation, context.CancellationToken).ConfigureAwait(false);
            var asFullDocument = await FindDocumentType(newPage.IndexInText, newPage, ClassificationType.FullDocument, docTypeInformation, context.CancellationToken).ConfigureAwait(false);

            return asFirstPage != null && asFirstPage.DistanceFromCentroid < asFullDocument.DistanceFromCentroid ? asFirstPage : asFullDocument;
        }

        private async Task<DocumentTypeWithPageCount> FindDocumentType(int startIndex, TokenizedPage page, ClassificationType classificationType, ImmutableArray<DocumentKeywordVector> docTypeInformation, CancellationToken cancellationToken)
        {
            var docTypesMatch = await FindDocumentTypes(startIndex, page, classificationType, docTypeInformation, cancellationToken).ConfigureAwait(false);
            return docTypesMatch.FirstOrDefault();
        }

        private async Task<ImmutableArray<DocumentTypeWithPageCount>> FindDocumentTypes(int startIndex, TokenizedPage page, ClassificationType classificationType, ImmutableArray<DocumentKeywordVector> docTypeInformation, CancellationToken cancellationToken)
        {
            var filteredWords = await KeywordUtils.FilterKeywords(ImmutableArray.Create(page)).ConfigureAwait(continueOnCapturedContext: false);

            // A page with fewer filtered keywords than the minimum yields no candidates, which
            // callers treat as no match.
            if (filteredWords.Count < _minRelevantKeywords)
            {
                return ImmutableArray<DocumentTypeWithPageCount>.Empty;
            }

            var orderedFilteredWords = filteredWords.OrderBy(kvp => kvp.Value.TokenizedWord.IndexInText).ToList();
            // Every vector is scored in parallel; the final OrderBy sorts by ascending distance,
            // so the first element is the closest type.
            var documentClassificationResults = docTypeInformation.AsParallel().Select(keywordVector =>
            {
                var targetKeywordVector = (classificationType == ClassificationType.FirstPage ? keywordVector.FirstPageVector : keywordVector);

                cancellationToken.ThrowIfCancellationRequested();

                var centroid = new List<double>();
                var centroidChunk = new List<double>();
                var relevantKeywords = new List<TokenizedWord>();

                // Only the first 256 stored terms, in their stored order, form the type's profile.
                var centroidTopWords = targetKeywordVector.TermsWithScores.Take(Math.Min(256, targetKeywordVector.TermsWithScores.Length)).ToList();

                // Scores are recomputed against the average stored document length (integer
                // division of the total length by the document count).
                var updatedScoresForNewDocument = KeywordUtils.ComputeUpdatedKeywordScores((int) (keywordVector.TotalDocumentLength / keywordVector.DocumentCount), filteredWords, startIndex);
                // Builds two aligned vectors over the page's words in text order: the page's own
                // scores, and the stored score averaged per document, or 0 when the word is not
                // among the profile terms.
                foreach (var word in orderedFilteredWords)
                {
                    centroid.Add(updatedScoresForNewDocument[word.Key]);

                    var existingType = centroidTopWords.FirstOrDefault(t => string.Equals(t.Term, word.Key, StringComparison.OrdinalIgnoreCase));
                    // Keeps the first matching words in text order, up to the minimum, to build
                    // the extracted value and its boxes.
                    if (existingType != null && relevantKeywords.Count < _minRelevantKeywords)
                    {
                        relevantKeywords.Add(word.Value.TokenizedWord);
                    }

                    centroidChunk.Add(existingType?.Score / targetKeywordVector.DocumentCount ?? 0);
                }

                // Profile terms absent from the page extend both vectors, with 0 on the page side,
                // so the distance covers the union of both term sets.
                foreach (var missingKeyword in centroidTopWords.Where(t => !updatedScoresForNewDocument.ContainsKey(t.Term)))
                {
                    centroidChunk.Add(missingKeyword.Score / targetKeywordVector.DocumentCount);
                    centroid.Add(0);
                }

                // The stored profile is passed as the centroid, which returns double.MaxValue when
                // none of its terms carry weight.
                double distance = ComputeEuclideanDistance(centroidChunk.ToImmutableArray(), centroid.ToImmutableArray());
                return new DocumentTypeWithPageCount(keywordVector.ParentVectorId, distance, keywordVector.PageCount, relevantKeywords.ToImmutableArray());
            }).OrderBy(d => d.DistanceFromCentroid);

            return documentClassificationResults.ToImmutableArray();
        }

        private float ComputeConfidenceFromDistance(double distance)
        {
            // Maps distance 0 to 1, 0.5 to about 0.78, and 1.2 to about 0.55; double.MaxValue
            // gives 0.
            return (float)Math.Max(Math.Exp(-distance / 2), 0);
        }

        private static ExtractedValue CreateDummyExtractedValue(TokenizedDocument document, ImmutableArray<TokenizedWord> tokenizedWords, ImmutableArray<TokenizedPage> pages, float confidence)
        {
            // The value text is the matched keywords joined by spaces. The words come from the
            // seed page only, so the value describes how the group started.
            return ExtractedValue.AutomaticValue(document, string.Join(" ", tokenizedWords.Select(t => t.Text)),
                                                 CreateReferenceFromPageRange(pages, tokenizedWords),
                                                 confidence);
        }

        private static ContentReference CreateReferenceFromPageRange(ImmutableArray<TokenizedPage> pages, ImmutableArray<TokenizedWord> tokenizedWords)
        {
            var words = tokenizedWords.OrderBy(t => t.IndexInText).ToList();
            // The reference points at the group's first page, with that page's size and the
            // keywords' boxes ordered by text position; callers always pass at least one page.
            return new ContentReference(0, 0,
                                        ImmutableArray.Create(new ValueTokens(0, 0, pages[0].PageIndex, (float)pages[0].Size.Width, (float)pages[0].Size.Height,
                                                                              words.Select(s => s.Box).ToImmutableArray())));
        }

        /// <summary>
        /// Scales both vectors to unit length and returns the distance between them, which equals
        /// sqrt(2 − 2·cos θ). Example: (1,0) against (1,1) gives unit vectors (1,0) and
        /// (0.707,0.707), and a distance of about 0.765. Identical directions give 0, and
        /// orthogonal ones about 1.414, so 1.2 corresponds to a cosine of about 0.28.
        /// </summary>
        private static double ComputeEuclideanDistance(ImmutableArray<double> centroid, ImmutableArray<double> documentVector)
        {
            var vectorLength = Math.Sqrt(documentVector.Sum(d => d * d));
            var normalizedDocumentVector = documentVector.Select(d => d / vectorLength).ToArray();

            var centroidLength = Math.Sqrt(centroid.Sum(c => c * c));
            if (centroidLength == 0) return double.MaxValue;
            var normalizedCentroid = centroid.Select(c => c / centroidLength).ToArray();

            return Math.Sqrt(Enumerable.Range(0, centroid.Length).Sum(i => Math.Pow(normalizedCentroid[i] - normalizedDocumentVector[i], 2)));
        }

        private static async Task<ImmutableArray<AggregateDocumentKeywordVector>> ReadDocTypeInformation(ImmutableArray<string> documentTypes, IKeywordVectorProvider storage, OperationContext context)
        {
            context.CancellationToken.ThrowIfCancellationRequested();

            // Duplicate requested types collapse in the set; stored vectors are kept only when
            // their VectorId matches exactly and they are not empty.
            var ids = new HashSet<string>(documentTypes);
            var docTypeInformation =
                (await storage.GetKeywordVectors().ConfigureAwait(continueOnCapturedContext: false))
                .Where(k => ids.Contains(k.VectorId))
                .Where(i => !i.IsEmpty());
            return docTypeInformation.ToImmutableArray();
        }
    }
}
