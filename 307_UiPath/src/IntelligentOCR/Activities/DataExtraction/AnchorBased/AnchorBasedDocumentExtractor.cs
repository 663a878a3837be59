/*
 * Runs anchor-based extraction over a window of pages and turns the matches into data points.
 * ExtractFromDocument maps the document to tokenized pages, deskews them and asks
 * AnchorBasedService for matches for each configured field. Each match becomes an ExtractedValue
 * with its words' text, character offsets and word boxes. One SkewService serves both the deskew
 * step and every reference built afterwards, so all use of it must finish before it is disposed.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased.Configuration;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Skewing;
using UiPath.TorvaVio.Data.StringSearch;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;
using UiPath.Shared.Anchor2;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased
{
    /// <summary>
    /// A document extractor that extracts data by using a an anchor-based strategy.
    /// </summary>
    internal class AnchorBasedDocumentExtractor
    {
        private readonly AnchorBasedService _anchorBasedService;

        public AnchorBasedDocumentExtractor(AnchorBasedService anchorBasedService)
        {
            Check.NotNull(anchorBasedService, nameof(anchorBasedService));

            _anchorBasedService = anchorBasedService;
        }

        public ExtractorResult ExtractFromDocument(Field[] fields, AnchorBasedFieldConfiguration[] fieldConfigs, Document document, ResultsDocumentBounds documentBounds)
        {
            // Skip and Take keep PageCount pages starting at StartPage; a window that runs past
            // the end yields fewer pages or none.
            var pages = DocumentMapper.Map(document).Pages
                .Skip(documentBounds.StartPage)
                .Take(documentBounds.PageCount);

            using (var skewService = new SkewService())
            {
                var deskewedPages = skewService.DeskewPages(pages);
                // ToArray makes the lazy query run inside the using block, because CreateReference
                // still calls the skew service. Configurations that give null are dropped before
                // mapping.
                var dataPoints = fieldConfigs
                    .Select(f => ExtractDataPoint(fields, f, deskewedPages, skewService))
                    .Where(dataPoint => dataPoint != null)
                    .Select(LogicalDocumentMapper.MapDataPoint)
                    .ToArray();

                var result = new ExtractorResult
                {
                    DataPoints = dataPoints,
                };

                return result;
            }
        }

        private DataPoint ExtractDataPoint(Field[] fields, AnchorBasedFieldConfiguration fieldConfig, TokenizedPage[] pages, SkewService skewService)
        {
            // The field id lookup ignores case and takes the first hit. A configuration whose id
            // matches no field gives no data point.
            var field = fields.FirstOrDefault(f => string.Equals(f.FieldId, fieldConfig.FieldId, StringComparison.InvariantCultureIgnoreCase));
            if (field == null)
            {
                return null;
            }

            var values = ExtractValues(fieldConfig.FieldDescriptor, pages, skewService);
            if (!values.Any())
            {
                return null;
            }

            var dataPoint = new DataPoint(field.FieldId, field.FieldName, field.Type, false, false, ResultsDataSource.Automatic, values, 0);
            return dataPoint;
        }

        private ImmutableArray<ExtractedValue> ExtractValues(FieldDescriptor descriptor, TokenizedPage[] pages, SkewService skewService)
        {
            var matches = _anchorBasedService.Extract(descriptor, pages);
            // Matches with no words are dropped because the Min and Max calls over the tokens
            // throw on an empty sequence. The service's highest-confidence-first order is kept.
            return matches
                .Where(match => match.Tokens.Length > 0)
                .Select(match => CreateExtractedValue(match, skewService))
                .ToImmutableArray();
        }

        private static ExtractedValue CreateExtractedValue(AnchorBasedMatch match, SkewService skewService)
        {
            // Word texts are joined with single spaces, and the OCR confidence is the lowest among
            // the words, so one weak word lowers the whole value.
            return new ExtractedValue(
                value: string.Join(" ", match.Tokens.Select(t => t.Text)),
                reference: CreateReference(match, skewService),
                derivedFields: ImmutableArray<DerivedField>.Empty,
                components: ImmutableArray<DataPoint>.Empty,
                confidence: match.Confidence,
                operatorConfirmed: false,
                ocrConfidence: match.Tokens.Min(t => t.OcrConfidence)
            );
        }

        private static ContentReference CreateReference(AnchorBasedMatch match, SkewService skewService)
        {
            // Example: "Total" at IndexInText 10 and "42.00" at 16 give start 10 and end 21, so
            // the reference covers 11 characters from 10.
            var startIndex = match.Tokens.Min(t => t.IndexInText);
            var endIndex = match.Tokens.Max(t => t.IndexInText + t.Text.Length);
            // Boxes come from Reskew for the match page, and the page size from
            // GetOriginalPageSize for the same index.
            var deskewedTokens = skewService.Reskew(match.Tokens, match.PageIndex);
            var originalPageSize = skewService.GetOriginalPageSize(match.PageIndex);

            var reference = new ContentReference(
                startIndex,
                endIndex - startIndex,
                ImmutableArray.Create(
                    new ValueTokens(
                        startIndex,
                        endIndex - startIndex,
                        match.PageIndex,
                        (float)originalPageSize.Width,
                        (float)originalPageSize.Height,
                        deskewedTokens.Select(w => w.Box).ToImmutableArray())));

            return reference;
        }
    }
}
