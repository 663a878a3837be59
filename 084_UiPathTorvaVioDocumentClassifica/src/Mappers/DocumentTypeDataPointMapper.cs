/*
 * Converts a keyword-classification data point into a ClassificationResult. It copies the document
 * type id, document id, confidence and OCR confidence, and hands the reference and bounds to
 * LogicalDocumentMapper for conversion.
 */
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.DocumentClassification.Classification.KeywordClassification;
using UiPath.TorvaVio.Data.Extraction;

namespace UiPath.TorvaVio.DocumentClassification.Mappers
{
    internal static class DocumentTypeDataPointMapper
    {
        /// <summary>
        /// The data point is not null-checked, so a null argument fails as soon as its members are
        /// read.
        /// </summary>
        public static ClassificationResult Map(DocumentTypeDataPoint documentTypeDataPoint)
        {
            return new ClassificationResult(documentTypeDataPoint.DocumentTypeId,
                documentTypeDataPoint.DocumentId,
                documentTypeDataPoint.Confidence,
                documentTypeDataPoint.OcrConfidence,
                LogicalDocumentMapper.MapReference(documentTypeDataPoint.Reference),
                LogicalDocumentMapper.MapBounds(documentTypeDataPoint.DocumentBounds));
        }
    }
}
