/*
 * Converts the internal extraction model into the contract types in
 * UiPath.DocumentProcessing.Contracts.Results. Map goes from ExtractedData to its LogicalDocument,
 * then to the type field and the data points. MapDataPoint and MapValue call each other, because a
 * value's components are data points and a data point holds values, so nesting is converted to any
 * depth. A null document or a null reference maps to null rather than to an empty object.
 */
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Results;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal static class LogicalDocumentMapper
    {
        public static ExtractionResult Map(ExtractedData data)
        {
            return new ExtractionResult
            {
#pragma warning disable CS0618 // Type or member is obsolete
                DocumentId = data.DocumentId,
#pragma warning restore CS0618 // Type or member is obsolete
                ResultsVersion = data.ResultsVersion,
                ResultsDocument = MapDocument(data.LogicalDocument),
                ExtractorPayloads = data.ExtractorPayloads
            };
        }

        /// <summary>
        /// Builds the result the same way Map(data) does, then replaces the payloads taken from
        /// data with the given ones.
        /// </summary>
        public static ExtractionResult Map(ExtractedData data, ExtractorPayload[] extractorPayloads)
        {
            var response = Map(data);
            response.ExtractorPayloads = extractorPayloads;
            return response;
        }

        public static ResultsContentReference MapReference(ContentReference reference)
        {
            if (reference == null)
            {
                return null;
            }

            // Each token group is converted by MapTokens, which copies its text span, page number,
            // page size and boxes, with the boxes turned into an array.
            return new ResultsContentReference
            {
                TextStartIndex = reference.TextStartIndex,
                TextLength = reference.TextLength,
                Tokens = reference.Tokens.Select(MapTokens).ToArray(),
            };
        }

        public static ResultsDocumentBounds MapBounds(DocumentBounds bounds)
        {
            return new ResultsDocumentBounds(bounds.StartPage, bounds.PageCount, bounds.TextStartIndex, bounds.TextLength);
        }

        private static ResultsValue MapValue(ExtractedValue value)
        {
            // Derived fields are sorted by FieldId, so the output order does not depend on the
            // order in which they were stored.
            return new ResultsValue(
                value.Value,
                value.UnformattedValue,
                value.Components.Select(MapDataPoint).ToArray(),
                MapReference(value.Reference),
                value.DerivedFields.Select(MapDerivedField).OrderBy(p => p.FieldId).ToArray(),
                value.Confidence,
                value.OcrConfidence,
                value.OperatorConfirmed)
            {
                TextType = value.TextType
            };
        }

        private static ResultsDocument MapDocument(LogicalDocument document)
        {
            if (document == null)
            {
                return null;
            }

            // The type field goes through MapValue like any other value, and the fields keep their
            // stored order.
            return new ResultsDocument
            {
                Bounds = MapBounds(document.Bounds),
                DataVersion = document.DataVersion,
                DocumentCategory = document.DocumentCategory,
                DocumentGroup = document.DocumentGroup,
                DocumentTypeDataVersion = document.DocumentTypeDataVersion,
                DocumentTypeField = MapValue(document.DocumentTypeField),
                DocumentTypeId = document.DocumentTypeId,
                DocumentTypeName = document.DocumentTypeName,
                DocumentTypeSource = document.DocumentTypeSource,
                Fields = document.Fields.Select(MapDataPoint).ToArray(),
                Language = document.Language
            };
        }

        public static ResultsDataPoint MapDataPoint(DataPoint dataPoint)
        {
            // OperatorConfirmed is set through the initializer, not through the constructor
            // arguments.
            return new ResultsDataPoint(
                    dataPoint.FieldId,
                    dataPoint.FieldName,
                    dataPoint.FieldType,
                    dataPoint.DataSource,
                    dataPoint.Values.Select(MapValue).ToArray(),
                    dataPoint.DataVersion)
            {
                OperatorConfirmed = dataPoint.OperatorConfirmed,
            };
        }

        private static ResultsDerivedField MapDerivedField(DerivedField field)
        {
            return new ResultsDerivedField(field.FieldId, field.Value);
        }

        private static ResultsValueTokens MapTokens(ValueTokens tokens)
        {
            return new ResultsValueTokens(
                tokens.TextStartIndex,
                tokens.TextLength,
                tokens.Page,
                tokens.PageWidth,
                tokens.PageHeight,
                tokens.Boxes.ToArray());
        }
    }
}
