/*
 * Matches a tokenized document against one form template and extracts its data. The constructor
 * swaps in a deskewed copy of the template when any page needs it, so matching and extraction both
 * use that copy. TryMatchDocument tries the template's first page against at most the first three
 * document pages and reports the page where the form starts. ExtractData needs that successful
 * outcome. It fully matches each template page that carries requested fields at the offset
 * position and extracts each matched page. It then merges the per-page data points: fields split
 * across pages are joined, and tables are merged and normalized.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection;
using UiPath.TorvaVio.ImageProcessing.SignatureDetection;
using UiPath.TorvaVio.PositionBasedExtraction.Extraction;
using UiPath.TorvaVio.PositionBasedExtraction.Matching;
using UiPath.TorvaVio.PositionBasedExtraction.OutCome;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    /// <summary>
    /// Keeps one template, fixed at construction, plus the collaborators handed to page extraction;
    /// renderers and matching services are created inside each call, so no matching state carries
    /// over between calls.
    /// </summary>
    internal class DocumentMatchingService
    {
        private readonly IFieldTemplateMetadataProvider _metadataProvider;
        private readonly ISignatureDetector _signatureDetectionEngine;
        private readonly IEmptyAreaDetector _emptyAreaDetector;
        private readonly IDocumentUnderstandingServerCaller _duServerCaller;

        private readonly FormTemplate _template;
        /// <summary>
        /// Caps how many leading document pages are tried as the form's first page; a two-page
        /// document only tries pages 0 and 1.
        /// </summary>
        private const int MaxNumberOfPagesToSearch = 3;

        public DocumentMatchingService(FormTemplate template,
            IFieldTemplateMetadataProvider metadataProvider,
            IDocumentUnderstandingServerCaller duServerCaller,
            ISignatureDetector signatureDetectionEngine,
            IEmptyAreaDetector emptyAreaDetector)
        {
            Check.NotNull(template, nameof(template));
            Check.NotNull(metadataProvider, nameof(metadataProvider));
            Check.NotNull(signatureDetectionEngine, nameof(signatureDetectionEngine));
            Check.NotNull(duServerCaller, nameof(duServerCaller));
            Check.NotNull(emptyAreaDetector, nameof(emptyAreaDetector));

            _metadataProvider = metadataProvider;
            _signatureDetectionEngine = signatureDetectionEngine;
            _emptyAreaDetector = emptyAreaDetector;
            _duServerCaller = duServerCaller;
            // The deskewed copy replaces the caller's template for all later work; when no page
            // needs deskewing the given instance is kept as is.
            _template = template.Pages.Any(p => p.IsDeskewNecesary()) ? DeskewTemplate(template) : template;
        }

        /// <summary>
        /// Matches the provided document to the template. We search page by page in the first 3 pages (or less).
        /// </summary>
        /// <param name="document"></param>
        /// <param name="matchingOptions"></param>
        /// <returns>An object giving the result of the matching operation</returns>
        public DocumentMatchingOutcome TryMatchDocument(TokenizedDocument document, PageContentProvider contentProvider, TemplateMatchingOptions matchingOptions, CancellationToken cancellationToken)
        {
            Check.NotNull(document, nameof(document));
            Check.NotNull(contentProvider, nameof(contentProvider));

            // A document shorter than the cap lowers the bound, so a document with no pages skips
            // the loop and returns Fail.
            var maxPageIdx = Math.Min(MaxNumberOfPagesToSearch, document.Pages.Length);

            // Only the template's first page is searched for here; First throws if the template
            // has no pages.
            var templatePage0 = _template.Pages.First();
            var renderer = new TemplateRender(templatePage0, contentProvider, document.DocumentId, _template.FormName);
            // The same renderer and matching service are reused for every candidate page in the
            // loop below.
            var matchingService = new PageMatchingService(templatePage0, renderer);

            for (var pIdx = 0; pIdx < maxPageIdx; pIdx++)
            {
                // This outcome only fixes the start page, matched words and confidence; extraction
                // later runs the full Match on every template page again.
                var pageOutcome = matchingService.SuperficialMatch(document.Pages[pIdx], matchingOptions, cancellationToken);

                if (pageOutcome.IsMatchSuccessful)
                {
                    var confidence = pageOutcome.Confidence;

                    Trace.TraceInformation($"Matched document {document.DocumentId} with type {_template.DocumentTypeId} and form {_template.FormName} with a confidence of {confidence}");
                    // pIdx is the loop position and becomes the offset added to template page
                    // indexes, e.g. a match at pIdx 1 makes template page 2 expected at document
                    // page index 3.
                    return DocumentMatchingOutcome.Success(_template, pIdx, pageOutcome.MatchedWords, confidence);
                }
                pageOutcome.Dispose(); //It is risky to call Dispose on successful matches, since that disposes renderer.
            }
            // Reached when none of the searched pages matched.
            return DocumentMatchingOutcome.Fail;
        }


        /// <summary>
        /// Extracts data from the document. A successful document match is expected before calling this,
        /// since it gives the index of the first page of the form.
        /// </summary>
        public async Task<DocumentExtractionResult> ExtractData(TokenizedDocument document,
            DocumentMatchingOutcome firstPageMatch,
            PageContentProvider contentProvider,
            int minOverlapPercentToExtractData,
            Field[] capabilitiesFields,
            CancellationToken cancellationToken)
        {
            Check.NotNull(document, nameof(document));
            // Extraction relies on FirstPageIndex and Confidence from this outcome, so a failed
            // outcome is rejected before any work starts.
            Check.Condition(firstPageMatch.IsMatchSuccessful, "Tried to extract data from a document where matching failed");
            Check.NotNull(contentProvider, nameof(contentProvider));
            // The threshold is only checked here and then passed unchanged to every page
            // extraction.
            Check.Positive(minOverlapPercentToExtractData, nameof(minOverlapPercentToExtractData));

            var pageExtractions = new List<ImmutableArray<DataPoint>>();

            // The using block disposes the matched document whether extraction finishes, throws or
            // is cancelled.
            using (var matchedDocument = GetMatchesForExtraction(document, firstPageMatch, contentProvider, capabilitiesFields, cancellationToken))
            {
                // One handwritten extractor is built for the whole matched document and shared by
                // every page's extraction service, so its handwritten field count covers all
                // pages.
                var handwrittenFieldExtractor = await HandwrittenFieldExtractor.CreateExtractor(
                        _duServerCaller,
                        contentProvider,
                        _metadataProvider,
                        _emptyAreaDetector,
                        matchedDocument,
                        capabilitiesFields,
                        _template.DocumentTypeId,
                        cancellationToken)
                    .ConfigureAwait(false);

                // Summed from each page service's SignatureCount, read after that page's
                // extraction has completed.
                var extractedSignatureCount = 0;
                foreach (var template in matchedDocument.Pages)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // A new extraction service is created for each matched page, bound to that
                    // page's template.
                    var extractionService = new PageExtractionService(
                        template.PageTemplate,
                        contentProvider,
                        _metadataProvider,
                        _signatureDetectionEngine,
                        handwrittenFieldExtractor,
                        _template.DocumentTypeId);

                    // Both the document-level start confidence and this page's own full-match
                    // confidence are passed, along with the transformation found by the full
                    // match.
                    var extractedData = await extractionService.ExtractData(
                            template.Page,
                            template.Outcome.Transformation,
                            minOverlapPercentToExtractData,
                            capabilitiesFields,
                            firstPageMatch.Confidence,
                            template.Outcome.Confidence,
                            cancellationToken)
                        .ConfigureAwait(false);

                    pageExtractions.Add(extractedData);
                    extractedSignatureCount += extractionService.SignatureCount;
                }

                // The reported page count is the number of matched pages, which is lower than the
                // template's page count when pages were skipped, missing or failed to match.
                return new DocumentExtractionResult(MergeExtractions(capabilitiesFields, pageExtractions), matchedDocument.Pages.Length, extractedSignatureCount, handwrittenFieldExtractor.GetHandwrittenFieldCount());
            }
        }

        /// <summary>
        /// Walks the template pages in order and expects each at document page index FirstPageIndex
        /// plus its template index. Pages with no requested fields are skipped silently. Pages
        /// absent from the document or failing the full match are skipped with a traced error. If
        /// anything throws, the pages matched so far are disposed.
        /// </summary>
        private MatchedDocument GetMatchesForExtraction(TokenizedDocument document, DocumentMatchingOutcome firstPageMatch, PageContentProvider contentProvider, Field[] capabilitiesFields, CancellationToken cancellationToken)
        {
            var result = ImmutableArray.CreateBuilder<MatchedPage>();
            try
            {
                for (var pageIdx = 0; pageIdx < _template.Pages.Length; pageIdx++)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var templatePage = _template.Pages[pageIdx];
                    // Skip pages that don't have any data we need to extract according to capabilities
                    if (!PageExtractionService.HasFieldsToExtract(templatePage, capabilitiesFields))
                        continue;

                    var actualIndexInDoc = pageIdx + firstPageMatch.FirstPageIndex;
                    // Looks up by PageIndex rather than array position, so a page index that no
                    // document page has yields null instead of an out-of-range error.
                    var page = document.Pages.FirstOrDefault(p => p.PageIndex == actualIndexInDoc);
                    if (page == null)
                    {
                        Trace.TraceError($"Missing page {pageIdx} of template {_template.FormName} in document {document.DocumentId}. Was expecting it on page {actualIndexInDoc}");
                        continue;
                    }

                    // Each template page gets its own renderer and full Match, unlike the single
                    // superficial matcher used in TryMatchDocument.
                    var renderer = new TemplateRender(templatePage, contentProvider, document.DocumentId, _template.FormName);
                    var matchedTransform = new PageMatchingService(templatePage, renderer).Match(page, cancellationToken);
                    if (!matchedTransform.IsMatchSuccessful)
                    {
                        Trace.TraceError($"Failed to match page {pageIdx} of template {_template.FormName} in document {document.DocumentId}. Was expecting it on page {actualIndexInDoc}");
                        continue;
                    }

                    result.Add(new MatchedPage(matchedTransform, page, templatePage));
                }
            }
            catch
            {
                // If an exception occured, make sure already matched documents get disposed
                foreach (var matchedPage in result)
                    matchedPage?.Dispose();
                // Rethrows the original exception after cleanup, so no partially built
                // MatchedDocument ever reaches the caller.
                throw;
            }

            return new MatchedDocument(result.ToImmutable());
        }

        /// <summary>
        /// Fields are added before tables, so the result lists merged fields first and normalized
        /// tables after; data points whose id matches no template field or table are dropped.
        /// </summary>
        private ImmutableArray<DataPoint> MergeExtractions(Field[] capabilitiesFields, List<ImmutableArray<DataPoint>> pageExtractions)
        {
            var builder = ImmutableArray.CreateBuilder<DataPoint>();
            var flatList = pageExtractions.SelectMany(e => e).ToList();

            // 1. Merge Fields
            MergeFieldExtractions(builder, flatList);

            // 2. Merge/Normalize Tables
            MergeAndNormalizeTableExtractions(builder, flatList, capabilitiesFields);

            return ImmutableArray.ToImmutableArray(builder);
        }

        /// <summary>
        /// If a fields has more than one value from different pages, merge those into one single datapoint per field with a single ExtractedValue
        /// </summary>
        private void MergeFieldExtractions(ImmutableArray<DataPoint>.Builder builder, List<DataPoint> flatList)
        {
            // Field ids come from the template in page order and are compared ignoring case, so a
            // field defined on several pages is handled once.
            foreach (var fieldId in _template.Pages.SelectMany(page => page.Fields).Select(field => field.Field).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var extractions = flatList.Where(e => string.Equals(e.FieldId, fieldId, StringComparison.OrdinalIgnoreCase)).ToList();
                // A field found on two pages yields two data points and is replaced by one merged
                // point; a single point is kept unchanged and no point adds nothing.
                if (extractions.Count > 1)
                {
                    var mergedValue = MergeValuesForDataPointsOfTheSameField(extractions);
                    var anyPointFromTheSameField = extractions.First();

                    // The merged point uses the template's id as both id and name and the type of
                    // the first extraction; the remaining arguments are fixed values, not taken
                    // from the extractions.
                    builder.Add(
                        new DataPoint(
                            fieldId,
                            fieldId,
                            anyPointFromTheSameField.FieldType,
                            false,
                            false,
                            default(ResultsDataSource),
                            ImmutableArray.Create(mergedValue),
                            0));
                }
                else if (extractions.Count == 1)
                {
                    builder.Add(extractions.Single());
                }
            }
        }

        private ExtractedValue MergeValuesForDataPointsOfTheSameField(List<DataPoint> extractions)
        {
            var allValuesForField = extractions.SelectMany(e => e.Values).ToList();
            var allTokensForField = allValuesForField.Select(v => v.Reference).SelectMany(r => r.Tokens).ToList();

            // The merged span runs from the earliest token start to the end of the token that
            // starts last; e.g. tokens at 10 length 4 and at 30 length 5 give start 10 and length
            // 30 - 10 + 5 = 25.
            var firstTextIndex = allTokensForField.Min(t => t.TextStartIndex);
            var indexOfLastToken = allTokensForField.Max(t => t.TextStartIndex);
            var lastToken = allTokensForField.First(t => t.TextStartIndex == indexOfLastToken);
            var textLength = lastToken.TextStartIndex - firstTextIndex + lastToken.TextLength;

            var allTokens = extractions
                .SelectMany(e => e.Values)
                .Select(v => v.Reference)
                .SelectMany(r => r.Tokens)
                .ToImmutableArray();

            // Token entries are collapsed to one per page, so a value split over two pages keeps
            // one reference for each page.
            var tokensPerPageList = GroupTokensByPage(allTokens);

            // Both the OCR confidence and the value confidence take the lowest across all values,
            // so one weak part lowers the whole merged field.
            var mergedOcrConfidence = extractions.SelectMany(e => e.Values).Min(v => v.OcrConfidence);

            var mergedReference = new ContentReference(firstTextIndex, textLength, tokensPerPageList);
            // The merged text joins the values with single spaces in extraction order, which
            // follows the order of the matched pages.
            return new ExtractedValue(string.Join(" ", allValuesForField.Select(v => v.Value)), mergedReference, ImmutableArray<DerivedField>.Empty, ImmutableArray<DataPoint>.Empty, allValuesForField.Min(v => v.Confidence), false, mergedOcrConfidence);
        }

        /// <summary>
        /// Merges token entries on the same page into one whose span covers both and whose boxes
        /// are the two box lists appended; e.g. entries at 5 length 3 and at 20 length 4 give start
        /// 5 and length 24 - 5 = 19. Page width and height are taken from the later entry.
        /// </summary>
        private ImmutableArray<ValueTokens> GroupTokensByPage(ImmutableArray<ValueTokens> allTokensForField)
        {
            var tokensPerPage = new Dictionary<int, ValueTokens>();
            foreach (var token in allTokensForField)
            {
                if (tokensPerPage.TryGetValue(token.Page, out var existingTokens))
                {
                    var minIndex = Math.Min(token.TextStartIndex, existingTokens.TextStartIndex);
                    var maxIndex = Math.Max(token.TextStartIndex + token.TextLength, existingTokens.TextStartIndex + existingTokens.TextLength);

                    var boxesBuilder = ImmutableArray.CreateBuilder<Box>();
                    boxesBuilder.AddRange(existingTokens.Boxes);
                    boxesBuilder.AddRange(token.Boxes);

                    tokensPerPage[token.Page] = new ValueTokens(minIndex, maxIndex - minIndex, token.Page, token.PageWidth, token.PageHeight,
                        boxesBuilder.ToImmutable());
                }
                else
                {
                    tokensPerPage.Add(token.Page, token);
                }
            }

            return tokensPerPage.Values.ToImmutableArray();
        }

        /// <summary>
        /// Merge extraction data for tables which live on multiple pages and normalized data types
        /// </summary>
        private void MergeAndNormalizeTableExtractions(ImmutableArray<DataPoint>.Builder builder, List<DataPoint> flatList, Field[] capabilitiesFields)
        {
            // Table ids are gathered from every template page ignoring case, so a table continued
            // across pages is merged once.
            foreach (var fieldId in _template.Pages.SelectMany(page => page.Tables).Select(table => table.FieldId).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var tables = flatList.Where(e => string.Equals(e.FieldId, fieldId, StringComparison.OrdinalIgnoreCase)).ToList();

                DataPoint mergedValue = null;
                if (tables.Count > 1)
                {
                    // First throws when capabilitiesFields has no field with this id, so a table
                    // found on several pages must be listed there.
                    mergedValue = TableDataPointFactory.MergeTables(capabilitiesFields.First(c => string.Equals(c.FieldId, fieldId, StringComparison.OrdinalIgnoreCase)), tables);
                }
                else if (tables.Count == 1)
                {
                    mergedValue = tables.Single();
                }

                // Normalizing table variables (removing extra tokens and rows, fixing headers, cells types, empty cell values, etc)
                if (mergedValue != null)
                {
                    // Normalization runs for single-page tables as well as merged ones, so every
                    // table added has been through it.
                    var normalizedDataTable = TableDataPointFactory.NormalizeTable(mergedValue);
                    builder.Add(normalizedDataTable);
                }
            }
        }

        /// <summary>
        /// Returns a copy of the template in which all form and template deskewing was applied.
        /// </summary>
        private FormTemplate DeskewTemplate(FormTemplate template)
        {
            // Only the pages are transformed; the type id, form id, form name and file extension
            // are carried over unchanged.
            return new FormTemplate
            (
                template.DocumentTypeId,
                template.FormId,
                template.FormName,
                template.OriginalFileExtension,
                template.Pages.Select(p => p.Deskew()).ToImmutableArray()
            );
        }
    }
}
