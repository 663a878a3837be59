namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// One recognized document type, with the classifier's confidence, the text it was recognized
    /// from and the part of the document it covers.
    /// </summary>
    public class ClassificationResult
    {
        public ClassificationResult()
        {
        }

        public ClassificationResult(string documentTypeId, string documentId, float confidence, float ocrConfidence,
            ResultsContentReference reference, ResultsDocumentBounds documentBounds)
        {
            DocumentTypeId = documentTypeId;
            DocumentId = documentId;
            Confidence = confidence;
            OcrConfidence = ocrConfidence;
            Reference = reference;
            DocumentBounds = documentBounds;
        }

        public ClassificationResult(string documentTypeId, string documentId, float confidence, float ocrConfidence,
            ResultsContentReference reference, ResultsDocumentBounds documentBounds, string classifierName)
            : this(documentTypeId, documentId, confidence, ocrConfidence, reference, documentBounds)
        {
            ClassifierName = classifierName;
        }

        public string DocumentTypeId { get; set; }
        public string DocumentId { get; set; }
        public float Confidence { get; set; }
        public float OcrConfidence { get; set; }
        public ResultsContentReference Reference { get; set; }
        public ResultsDocumentBounds DocumentBounds { get; set; }
        public string ClassifierName { get; set; }
    }
}
