/*
 * Converts contract results back into the internal extraction model, in the reverse direction of
 * LogicalDocumentMapper. Map is an extension method on ExtractionResult and works down through the
 * document, its type field, its data points and their values. MapValue and MapDataPoint call each
 * other for nested components. Every mapped value and document passes through the ExtractedValue
 * and LogicalDocument constructors, so results that break their rules, such as a field version
 * above the document version, are caught by those checks during mapping.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal static class ResultsMapper
    {
        public static ExtractedData Map(this ExtractionResult result)
        {
            return new ExtractedData(
                result.DocumentId,
                result.ResultsVersion,
                MapDocument(result.ResultsDocument),
                result.ExtractorPayloads);
        }

        private static LogicalDocument MapDocument(ResultsDocument resultsDocument)
        {
            // A missing results document gives a null LogicalDocument, which is passed into
            // ExtractedData as it is.
            if (resultsDocument == null)
            {
                return null;
            }

            var bounds = MapBounds(resultsDocument.Bounds);
            var typeField = MapValue(resultsDocument.DocumentTypeField);
            var fields = MapArray(resultsDocument.Fields, MapDataPoint);

            return new LogicalDocument(
                resultsDocument.DocumentTypeId,
                resultsDocument.DocumentTypeName,
                resultsDocument.DocumentCategory,
                resultsDocument.DocumentGroup,
                typeField,
                resultsDocument.DocumentTypeSource,
                resultsDocument.DocumentTypeDataVersion,
                fields,
                resultsDocument.DataVersion,
                bounds,
                resultsDocument.Language);
        }

        private static DocumentBounds MapBounds(ResultsDocumentBounds bounds)
        {
            return new DocumentBounds(
                bounds.StartPage,
                bounds.PageCount,
                bounds.TextStartIndex,
                bounds.TextLength);
        }

        private static ExtractedValue MapValue(ResultsValue value)
        {
            // Null arrays for derived fields or components become empty arrays before the
            // ExtractedValue checks run. An empty Value with no components still fails those
            // checks, while a non-empty Value with a null components array passes.
            var reference = MapReference(value.Reference);
            var derivedFields = MapArray(value.DerivedFields, MapDerivedField);
            var components = MapArray(value.Components, MapDataPoint);

            return new ExtractedValue(
                value.Value,
                value.UnformattedValue,
                reference,
                derivedFields,
                components,
                value.Confidence,
                value.OperatorConfirmed,
                value.OcrConfidence,
                value.TextType);
        }

        public static ContentReference MapReference(this ResultsContentReference reference)
        {
            if (reference == null)
            {
                return null;
            }

            var tokens = MapArray(reference.Tokens, MapValueTokens);
            return new ContentReference(reference.TextStartIndex, reference.TextLength, tokens);
        }

        private static ValueTokens MapValueTokens(ResultsValueTokens tokens)
        {
            var boxes = tokens.Boxes.ToImmutableArray();
            return new ValueTokens(tokens.TextStartIndex, tokens.TextLength, tokens.Page, tokens.PageWidth, tokens.PageHeight, boxes);
        }

        private static DerivedField MapDerivedField(ResultsDerivedField derivedField)
        {
            return new DerivedField(derivedField.FieldId, derivedField.Value);
        }

        private static DataPoint MapDataPoint(ResultsDataPoint dataPoint)
        {
            var values = MapArray(dataPoint.Values, MapValue);

            // The data point's own text type is always set to Unknown here; each of its values
            // keeps its own TextType.
            return new DataPoint(
                dataPoint.FieldId,
                dataPoint.FieldName,
                dataPoint.FieldType,
                dataPoint.IsMissing,
                dataPoint.OperatorConfirmed,
                dataPoint.DataSource,
                values,
                dataPoint.DataVersion,
                TextType.Unknown);
        }

        /// <summary>
        /// Treats a null array as empty and always returns a non-default ImmutableArray, so callers
        /// can safely use IsEmpty and Any on the result. For example, a null Fields array gives an
        /// empty Fields list.
        /// </summary>
        private static ImmutableArray<R> MapArray<T, R>(T[] array, System.Func<T, R> mapper)
        {
            return (array ?? System.Array.Empty<T>())
                .Select(mapper)
                .ToImmutableArray();
        }
    }
}
