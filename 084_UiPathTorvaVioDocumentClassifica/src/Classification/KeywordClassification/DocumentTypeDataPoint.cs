/*
 * Immutable record of one classification result: the document type chosen for a document, the
 * matched text reference, its confidences and the text span covered.
 */
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Classification.KeywordClassification
{
    internal class DocumentTypeDataPoint
    {
        public readonly string DocumentTypeId;

        public readonly string DocumentId;

        public readonly ContentReference Reference;

        public readonly float Confidence;

        public readonly float OcrConfidence;

        public readonly DocumentBounds DocumentBounds;

        public DocumentTypeDataPoint(string documentTypeId, string documentId, string contentType, ContentReference reference, float confidence, float ocrConfidence, DocumentBounds documentBounds)
        {
            // Both ids are required; the reference, confidences and bounds are stored without
            // checks.
            Check.NotEmpty(documentTypeId, "documentTypeId");
            Check.NotEmpty(documentId, "documentId");

            DocumentTypeId = documentTypeId;
            DocumentId = documentId;
            Reference = reference;
            Confidence = confidence;
            OcrConfidence = ocrConfidence;
            DocumentBounds = documentBounds;
        }
    }
}
