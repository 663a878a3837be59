/*
 * Extracts data points for one page by matching a page template's fields and tables against the
 * page's OCR words, its rendered image and handwriting results. ExtractData rotates the page,
 * copies each word into template coordinates through the given matrix, and then runs plain fields
 * and tables through ExtractField. ExtractField tries signature detection, then handwriting, then
 * overlapping words, and for Boolean fields finally checkbox detection on the image. Every value
 * found is rotated back to the page's own orientation. The page renderer is created per
 * ExtractData call, shared by all image-based reads in it and disposed at its end.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.ImageProcessing.SignatureDetection;
using UiPath.TorvaVio.OCR.OMR;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Collections;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal partial class PageExtractionService
    {
        /// <summary>
        /// Template whose fields and tables are extracted; its Page is what the handwriting
        /// extractor is asked about and what each FieldInfo is built with.
        /// </summary>
        private readonly PageTemplate _pageTemplate;
        private readonly PageContentProvider _contentProvider;
        private readonly IFieldTemplateMetadataProvider _fieldMetadataProvider;
        private readonly ISignatureDetector _signatureDetectionEngine;
        private readonly string _documentTypeId;
        /// <summary>
        /// Built once from the document type's synonym lists; it turns raw text into a boolean
        /// answer, and an empty answer means the field yields no value.
        /// </summary>
        private readonly BooleanFieldInterpreter _booleanFieldInterpreter;
        private readonly IHandwrittenFieldExtractor _handwrittenFieldExtractor;
        public int SignatureCount { get; private set; }

        public PageExtractionService(PageTemplate pageTemplate,
            PageContentProvider contentProvider,
            IFieldTemplateMetadataProvider metadataProvider,
            ISignatureDetector signatureDetectionEngine,
            IHandwrittenFieldExtractor handwrittenFieldExtractor,
            string documentTypeId)
        {
            Check.NotNull(pageTemplate, nameof(pageTemplate));
            Check.NotNull(contentProvider, nameof(contentProvider));
            Check.NotNull(metadataProvider, nameof(metadataProvider));
            Check.NotNull(signatureDetectionEngine, nameof(signatureDetectionEngine));
            Check.NotNull(handwrittenFieldExtractor, nameof(handwrittenFieldExtractor));
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            // Construction is rejected for a template that still needs deskewing.
            Check.Condition(!pageTemplate.IsDeskewNecesary(), "Templates should be deskewed before any matching is done");

            this._pageTemplate = pageTemplate;
            this._contentProvider = contentProvider;
            this._fieldMetadataProvider = metadataProvider;
            this._signatureDetectionEngine = signatureDetectionEngine;
            this._handwrittenFieldExtractor = handwrittenFieldExtractor;
            this._documentTypeId = documentTypeId;

            // The one-synonyms and zero-synonyms feed the interpreter used by both the word-based
            // and the handwriting paths.
            var (oneSynonyms, zeroSynonyms) = this._fieldMetadataProvider.GetSynonymsForBooleanFields(documentTypeId);
            this._booleanFieldInterpreter = new BooleanFieldInterpreter(oneSynonyms, zeroSynonyms);
        }

        public async Task<ImmutableArray<DataPoint>> ExtractData(TokenizedPage documentPage,
            Matrix transformation,
            int overlapPercent,
            Field[] capabilitiesFields,
            float documentLevelConfidence,
            float pageLevelConfidence,
            CancellationToken cancellationToken)
        {
            var result = ImmutableArray.CreateBuilder<DataPoint>();

            (documentPage, var rotation) = documentPage.RotateWithMostCommonRotation();
            // Rotation happens first so the words, the page size and the renderer all describe the
            // rotated page. Each key is a copy of a word with box and polygon moved into template
            // coordinates, and its value is the original word, so matching runs in template space
            // while tokens keep page coordinates.
            var wordsInPage = documentPage.Sections.SelectMany(s => s.WordGroups).SelectMany(w => w.Words)
                .ToDictionary(w => new TokenizedWord(w.Box.Transform(transformation),
                    w.Polygon?.Transform(transformation), w.Text, w.IndexInText, w.OcrConfidence, w.VisualLineNumber), w => w);

            // The renderer is shared by every image-based extraction in this call and disposed
            // when the using block ends.
            using (var pageRenderer = new LazyPageRenderer(this._contentProvider, documentPage.Size, documentPage.PageIndex,
                       rotation, transformation))
            {
                var pageInfo = new PageInfo()
                {
                    DocumentPage = documentPage,
                    Transformation = transformation,
                    DocumentLevelConfidence = documentLevelConfidence,
                    PageLevelConfidence = pageLevelConfidence,
                    WordsInPage = wordsInPage,
                    PageRenderer = pageRenderer,
                    PageRotation = rotation
                };

                // Handwriting results are fetched once per page and then looked up by tag for each
                // field.
                var handwritingResults = await _handwrittenFieldExtractor.ExtractShredsInPage(_pageTemplate.Page).ConfigureAwait(false);

                // Plain fields come first and tables second, and the result keeps that order.
                var fields = ExtractFields(capabilitiesFields, pageInfo, overlapPercent, handwritingResults);
                var tables = ExtractTables(capabilitiesFields, pageInfo, overlapPercent, handwritingResults);
                result.AddRange(fields);
                result.AddRange(tables);

                return result.ToImmutable();
            }
        }

        /// <summary>
        /// Returns true when any selected id, including components nested at any depth, equals a
        /// template plain field id or a table column header id.
        /// </summary>
        public static bool HasFieldsToExtract(PageTemplate pageTemplate, Field[] selectedCapabilities)
        {
            var allSelectedFieldIds = selectedCapabilities.EnumerateTree(fv => fv.Components).Select(fv => fv.FieldId)
                .ToImmutableHashSet(StringComparer.OrdinalIgnoreCase);
            var allTemplateFieldIds = pageTemplate.Fields.Select(f => f.Field)
                .Union(pageTemplate.Tables.SelectMany(t => t.Headers).Select(h => h.FieldId))
                .ToImmutableHashSet(StringComparer.OrdinalIgnoreCase);

            // The comparison ignores case here, as ExtractFields does for plain field ids.
            return allSelectedFieldIds.Intersect(allTemplateFieldIds).Any();
        }

        private DataPoint[] ExtractFields(Field[] capabilitiesFields,
            PageInfo pageInfo, int overlapPercent, IReadOnlyList<ShredResponse> handwritingResults)
        {
            var fieldDataPoints = new List<DataPoint>();
            // Only template fields with a capability of the same id are read, and the capability
            // supplies the field type. A field that yields nothing is left out instead of being
            // added as null.
            foreach (var field in this._pageTemplate.Fields)
            {
                // Plain fields match capabilities by id ignoring case, like tables and columns.
                var fieldCapability = capabilitiesFields.FirstOrDefault(f =>
                    string.Equals(f.FieldId, field.Field, StringComparison.OrdinalIgnoreCase));
                if (fieldCapability == null)
                {
                    System.Diagnostics.Trace.TraceInformation(
                        $"Field {field.Field} was not in the list of capabilities. Skipping extraction");
                    continue;
                }

                var fieldInfo = new FieldInfo(field, fieldCapability.Type, this._pageTemplate.Page);
                var fieldDataPoint = ExtractField(pageInfo, fieldInfo, overlapPercent, handwritingResults);

                if (fieldDataPoint != null)
                {
                    fieldDataPoints.Add(fieldDataPoint);
                }
            }

            return fieldDataPoints.ToArray();
        }

        /// <summary>
        /// Builds one denormalized table data point for each table template that has a matching
        /// capability, even when every header and cell comes back empty.
        /// </summary>
        private DataPoint[] ExtractTables(Field[] capabilitiesFields,
            PageInfo pageInfo, int overlapPercent, IReadOnlyList<ShredResponse> handwritingResults)
        {
            var dataPoints = new List<DataPoint>();
            foreach (var tableTemplate in this._pageTemplate.Tables)
            {
                var templateFieldId = tableTemplate.FieldId;
                var fieldCapability =
                    capabilitiesFields.FirstOrDefault(f =>
                        string.Equals(f.FieldId, templateFieldId, StringComparison.OrdinalIgnoreCase));
                if (fieldCapability == null)
                {
                    System.Diagnostics.Trace.TraceInformation(
                        $"Field {templateFieldId} was not in the list of capabilities. Skipping extraction");
                    continue;
                }

                var columnCount = tableTemplate.ColumnCount;

                var dataPointHeaders = new DataPoint[columnCount];
                var columns = new Field[columnCount];
                foreach (var column in Enumerable.Range(0, columnCount))
                {
                    var header = tableTemplate.Headers[column];
                    // Columns are matched among the table capability's components; a column with
                    // no match keeps a null slot in columns, so its header and all its cells are
                    // skipped later.
                    var columnCapability = fieldCapability.Components.FirstOrDefault(c =>
                        string.Equals(c.FieldId, header.FieldId, StringComparison.OrdinalIgnoreCase));
                    if (columnCapability == null)
                    {
                        System.Diagnostics.Trace.TraceInformation(
                            $"Table Column {templateFieldId} was not in the list of capabilities. Skipping extraction");
                        continue;
                    }

                    columns[column] = columnCapability;

                    // A header is only read when its template box is non-empty; it is typed with
                    // the table capability's type, not the column's.
                    if (!header.Box.IsEmpty)
                    {
                        var fieldInfo = new FieldInfo(header, fieldCapability.Type, this._pageTemplate.Page);
                        dataPointHeaders[column] =
                            ExtractField(pageInfo, fieldInfo, overlapPercent, handwritingResults);
                    }
                }

                var rowCount = tableTemplate.RowCount;
                // Jagged array of rows by columns; any slot not filled below stays null, for
                // example cells of skipped columns or cells the template doesn't list.
                var dataPointCells = new DataPoint[tableTemplate.RowCount][];
                foreach (var row in Enumerable.Range(0, rowCount))
                {
                    dataPointCells[row] = new DataPoint[columnCount];
                }

                foreach (var cell in tableTemplate.Cells)
                {
                    // The cell's column index picks the column capability, whose id and type
                    // describe the cell.
                    var column = columns[cell.Column];
                    if (column == null)
                    {
                        continue;
                    }

                    var fieldInfo = new FieldInfo(cell, column.FieldId, column.Type, this._pageTemplate.Page);
                    var dataPointCell = ExtractField(pageInfo, fieldInfo, overlapPercent, handwritingResults);
                    dataPointCells[cell.Row][cell.Column] = dataPointCell;
                }

                // The factory receives the headers and cells including their null entries.
                var tableDataPoint = TableDataPointFactory.CreateDenormalized(fieldCapability, dataPointHeaders,
                    dataPointCells);
                dataPoints.Add(tableDataPoint);
            }

            return dataPoints.ToArray();
        }

        /// <summary>
        /// Values are found on the rotated page and then mapped back with the rotation chosen in
        /// ExtractData; a null result stays null.
        /// </summary>
        private DataPoint? ExtractField(PageInfo pageInfo,
                                        FieldInfo fieldInfo, int overlapPercent, IReadOnlyList<ShredResponse> handwritingResults)
        {
            DataPoint? valueToReturn = ExtractFieldWithoutDeRotate(pageInfo, fieldInfo,  overlapPercent, handwritingResults);
            return valueToReturn?.DeRotate(pageInfo.PageRotation, pageInfo.DocumentPage.PageIndex, pageInfo.DocumentPage.Size);
        }

        private DataPoint? ExtractFieldWithoutDeRotate(PageInfo pageInfo, FieldInfo fieldInfo, int overlapPercent, IReadOnlyList<ShredResponse> handwritingResults)
        {
            // A signature field returns whatever the detector gives, null included, with no
            // fallback to the other methods.
            if (this._fieldMetadataProvider.IsSignatureField(this._documentTypeId, fieldInfo.Id))
            {
                return ExtractSignatureField(pageInfo, fieldInfo);
            }

            // A handwriting field with no usable response falls through to the word-based read.
            if (this._fieldMetadataProvider.IsHandwritingField(this._documentTypeId, fieldInfo.Id))
            {
                var result = ExtractHandwritingField(pageInfo, fieldInfo, handwritingResults);
                if (result != null)
                {
                    return result;
                }
            }

            var dataPoint = ExtractDomValue(pageInfo, fieldInfo, overlapPercent);

            if (dataPoint != null)
            {
                return dataPoint;
            }

            // Only Boolean fields fall back to image checkbox detection, so a box with no
            // overlapping words, or with text no synonym matches, can still be read.
            return fieldInfo.Type == FieldType.Boolean 
                ? ExtractCheckboxFromImage(pageInfo, fieldInfo, overlapPercent) 
                : default;
        }

        private DataPoint? ExtractCheckboxFromImage(PageInfo pageInfo, FieldInfo fieldInfo, int overlapPercent)
        {
            // The enlarge factor comes from the overlap percentage: overlapPercent 30 gives 0.7.
            var box = fieldInfo.Box.Enlarge((100d - overlapPercent) / 100d);
            (bool? isChecked , float confidence) = ExtractionUtils.ExtractFromImage<(bool?, float)>(
                                                            pageInfo.PageRenderer.GetRenderedPage(),
                                                            box,
                                                            bitmap => {
                                                                // No detected checkbox gives a null answer, which
                                                                // produces no data point.
                                                                Checkbox? rawExtractedCheckBox = ShredCheckboxDetector.DetectCheckbox(bitmap);
                                                                if (rawExtractedCheckBox == null)
                                                                {
                                                                    return (isChecked: null, confidence: 0);
                                                                }

                                                                return (rawExtractedCheckBox.IsChecked, confidence: rawExtractedCheckBox.Confidence);
                                                            });
            if (isChecked== null)
            {
                return null;
            }
            var text = isChecked.Value ? "Yes" : "No";
            // The detector's confidence is combined with the page and document confidences into
            // the field's confidence.
            confidence = ConfidenceCalculator.CalculateExtractedFieldConfidence(
                confidence,
                pageInfo.PageLevelConfidence,
                pageInfo.DocumentLevelConfidence);

            return CreateDataPointWithNoTokens(pageInfo, fieldInfo, text, confidence);
        }

        /// <summary>
        /// A signature field is read from the page image: the signature detector looks at the
        /// field's box and its answer becomes "Yes" or "No", located at the field box like a
        /// checkbox. No answer (or nothing of the box on the page) gives no data point.
        /// </summary>
        private DataPoint? ExtractSignatureField(PageInfo pageInfo, FieldInfo fieldInfo)
        {
            (bool? hasSignature, float confidence) = ExtractionUtils.ExtractFromImage<(bool?, float)>(
                pageInfo.PageRenderer.GetRenderedPage(),
                fieldInfo.Box,
                bitmap => _signatureDetectionEngine.DetectSignature(bitmap));
            if (hasSignature == null)
            {
                return null;
            }

            var text = hasSignature.Value ? "Yes" : "No";
            // The detector's confidence is combined with the page and document confidences the
            // same way as for checkboxes.
            confidence = ConfidenceCalculator.CalculateExtractedFieldConfidence(
                confidence,
                pageInfo.PageLevelConfidence,
                pageInfo.DocumentLevelConfidence);

            return CreateDataPointWithNoTokens(pageInfo, fieldInfo, text, confidence);
        }

        private DataPoint? ExtractHandwritingField(PageInfo pageInfo, FieldInfo fieldInfo, IReadOnlyList<ShredResponse> handwritingResults)
        {
            var tag = fieldInfo.Tag;
            // Responses are matched by tag ignoring case; SingleOrDefault throws if two responses
            // share a tag, and no match gives null so the caller tries the words next.
            var response = handwritingResults.SingleOrDefault(r => string.Equals(tag, r.Tag, System.StringComparison.OrdinalIgnoreCase));
            if (response == null)
            {
                return null;
            }

            // For Boolean fields the handwritten text is mapped through the synonyms; text that
            // maps to empty yields null below, which lets the caller fall back.
            var text = fieldInfo.Type == FieldType.Boolean
                ? this._booleanFieldInterpreter.ExtractBooleanResult(response.Text)
                : response.Text;
            var confidence = ConfidenceCalculator.CalculateExtractedFieldConfidence(
                response.Confidence,
                pageInfo.PageLevelConfidence,
                pageInfo.DocumentLevelConfidence);

            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            return CreateDataPointWithNoTokens(pageInfo, fieldInfo, text, confidence);
        }

        private DataPoint? ExtractDomValue(PageInfo pageInfo, FieldInfo field, int overlapPercent)
        {
            // The threshold is overlapPercent / 100, so 30 gives 0.3; a word's polygon bounding
            // box is used when it has a polygon, otherwise its box.
            var overlappingWords = pageInfo.WordsInPage.Keys
                                                       .Where(w => field.Box.IsOverlapping(w.Polygon?.GetBoundingBox() ?? w.Box, (double)(overlapPercent / 100f)))
                                                       .ToList();
            if (!overlappingWords.Any())
            {
                return null;
            }

            // The average overlap is measured against each word's box even when a polygon was used
            // for selection.
            var averageOverlapPercentage = overlappingWords.Average(w => field.Box.GetOverlapPercentage(w.Box));
            // The lowest OCR confidence among the chosen words becomes the value's OCR confidence.
            var minimumOfAllConfidences = overlappingWords.Min(w => w.OcrConfidence);

            // Keys are swapped for the original words and ordered by text position, so the joined
            // text follows the page text and the tokens carry page coordinates.
            overlappingWords = overlappingWords.Select(w => pageInfo.WordsInPage[w]).OrderBy(w => w.IndexInText).ToList();

            var text = string.Join(" ", overlappingWords.Select(w => w.Text));
            var start = overlappingWords.First().IndexInText;
            // This is a length, not an end index. Words "Foo" at index 10 and "Bar" at 14 give
            // start 10 and 14 + 3 - 10 = 7, spanning "Foo Bar".
            var end = overlappingWords.Last().IndexInText + overlappingWords.Last().Text.Length - start;
            // Confidence is computed from the raw joined text, before any boolean mapping.
            var averageConfidenceRatio = ConfidenceCalculator.CalculateExtractedFieldConfidence(field.Type, text, (float)averageOverlapPercentage,
                pageInfo.PageLevelConfidence, pageInfo.DocumentLevelConfidence, this._booleanFieldInterpreter);

            // Boolean text no synonym matches gives null, and the caller then tries checkbox
            // detection on the image.
            if (field.Type == FieldType.Boolean)
            {
                text = this._booleanFieldInterpreter.ExtractBooleanResult(text);
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }
            }

            // Tokens hold the original word boxes, one per word, with the span of the words in the
            // page text.
            var tokens = CreateValueTokens(pageInfo.DocumentPage, overlappingWords);

            var value = new ExtractedValue(text, new ContentReference(start, end, ImmutableArray.Create<ValueTokens>(tokens)),
                ImmutableArray<DerivedField>.Empty, ImmutableArray<DataPoint>.Empty,
                averageConfidenceRatio, false, minimumOfAllConfidences);
            return new DataPoint(field.Id, field.Id, field.Type, false, false, ResultsDataSource.Automatic, ImmutableArray.Create(value));
        }

        private static ValueTokens CreateValueTokens(TokenizedPage documentPage, List<TokenizedWord> words)
        {
            // The span runs from the smallest start to the largest end; with the example above, 10
            // and 17, so length 7.
            var minIndexInText = words.Min(w => w.IndexInText);
            var maxIndexInText = words.Max(w => w.IndexInText + w.Text.Length);
            return new ValueTokens(textStartIndex: minIndexInText, textLength: maxIndexInText - minIndexInText,
                documentPage.PageIndex, (float)documentPage.Size.Width, (float)documentPage.Size.Height,
                words.Select(w => w.Box).ToImmutableArray());
        }

        /// <summary>
        /// Used by the image and handwriting paths, which have no position in the page text:
        /// offsets and lengths are zero, the single box is the field box, and OCR confidence is -1.
        /// </summary>
        private static DataPoint? CreateDataPointWithNoTokens(PageInfo pageInfo, FieldInfo field, string text, float confidence)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // The field box is in template coordinates; the inverse of the transformation maps it
            // onto the page the same way word boxes are.
            var untransformedBox = ReverseTransformation(field.Box, pageInfo.Transformation);
            var value = new ExtractedValue(text, new ContentReference(
                textStartIndex: 0,
                textLength: 0,
                ImmutableArray.Create<ValueTokens>
                  (new ValueTokens
                    (textStartIndex: 0, 
                     textLength: 0,
                     page: pageInfo.DocumentPage.PageIndex,
                     (float)pageInfo.DocumentPage.Size.Width,
                     (float)pageInfo.DocumentPage.Size.Height,
                     boxes: ImmutableArray.Create(untransformedBox))
                  )
                ), 
                ImmutableArray<DerivedField>.Empty,
                ImmutableArray<DataPoint>.Empty, confidence, false, -1);

            return new DataPoint(field.Id, field.Id, field.Type, false, false, ResultsDataSource.Automatic,
                ImmutableArray.Create(value));
        }

        private static Box ReverseTransformation(Box box, Matrix transformation)
        {
            // Matrix is disposable, so the inverse is released once the box is transformed.
            using var invertedTransformation = MatchingUtils.GetReverseTransformation(transformation);
            return box.Transform(invertedTransformation);
        }
    }
}
