/*
 * Represents one classified logical document: its document type, the extracted value that carries
 * the type, its data points, its version numbers, its bounds and its language. The constructor
 * checks the versions so that neither the document type version nor any data point version exceeds
 * the document's own DataVersion. The two With... methods return new instances through the same
 * constructor, so these rules still hold after every change.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal sealed class LogicalDocument
    {
        public readonly string DocumentTypeId;
        public readonly string DocumentTypeName;
        public readonly string DocumentCategory;
        public readonly string DocumentGroup;
        public readonly ExtractedValue DocumentTypeField;
        public readonly ResultsDataSource DocumentTypeSource;
        /// <summary>
        /// Version of the document type data; it must not exceed DataVersion.
        /// </summary>
        public readonly int DocumentTypeDataVersion;
        public readonly ImmutableArray<DataPoint> Fields;
        /// <summary>
        /// Overall version of the document, and the upper bound for DocumentTypeDataVersion and for
        /// the DataVersion of every field.
        /// </summary>
        public readonly int DataVersion;
        public readonly DocumentBounds Bounds;
        public readonly string Language;

        public LogicalDocument(
            string documentTypeId,
            string documentTypeName,
            string documentCategory,
            string documentGroup,
            ExtractedValue documentTypeField,
            ResultsDataSource documentTypeSource,
            int documentTypeDataVersion,
            ImmutableArray<DataPoint> fields,
            int dataVersion,
            DocumentBounds bounds,
            string language)
        {
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            Check.NotEmpty(documentTypeName, nameof(documentTypeName));
            Check.NotNull(documentTypeField, nameof(documentTypeField));
            Check.Positive(documentTypeDataVersion, nameof(documentTypeDataVersion));
            Check.Positive(dataVersion, nameof(dataVersion));

            // With no fields, the highest version counts as 0 and the check passes. With field
            // versions 2 and 3, a dataVersion of 3 passes and a dataVersion of 2 fails.
            Check.Condition(
                (fields.Any() ? fields.Max(d => d.DataVersion) : 0) <= dataVersion,
                "Data point version cannot be greater than logical document version");

            Check.Condition(
                documentTypeDataVersion <= dataVersion,
                "Document type version cannot be greater than logical document version");

            DocumentTypeId = documentTypeId;
            DocumentTypeName = documentTypeName;
            DocumentCategory = documentCategory;
            DocumentGroup = documentGroup;
            DocumentTypeField = documentTypeField;
            DocumentTypeSource = documentTypeSource;
            DocumentTypeDataVersion = documentTypeDataVersion;
            Fields = fields;
            DataVersion = dataVersion;
            Bounds = bounds;
            Language = language;
        }

        /// <summary>
        /// Replaces the data points but keeps DataVersion, so a new data point whose version is
        /// higher than DataVersion fails the constructor check.
        /// </summary>
        internal LogicalDocument WithDataPoints(ImmutableArray<DataPoint> dataPoints)
        {
            return new LogicalDocument(
                DocumentTypeId,
                DocumentTypeName,
                DocumentCategory,
                DocumentGroup,
                DocumentTypeField,
                DocumentTypeSource,
                DocumentTypeDataVersion,
                dataPoints,
                DataVersion,
                Bounds,
                Language);
        }

        /// <summary>
        /// Replaces the type source and both versions together. documentTypeVersion must not exceed
        /// documentVersion, and documentVersion must be at least the highest version among the
        /// current Fields.
        /// </summary>
        public LogicalDocument WithStatus(
            ResultsDataSource documentTypeSource,
            int documentTypeVersion,
            int documentVersion)
        {
            return new LogicalDocument(
                DocumentTypeId,
                DocumentTypeName,
                DocumentCategory,
                DocumentGroup,
                DocumentTypeField,
                documentTypeSource,
                documentTypeVersion,
                Fields,
                documentVersion,
                Bounds,
                Language);
        }
    }
}
