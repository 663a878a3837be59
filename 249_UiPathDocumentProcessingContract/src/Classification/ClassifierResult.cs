namespace UiPath.DocumentProcessing.Contracts.Classification
{
    /// <summary>
    /// What a classifier found in a document: one result per document type it recognized.
    /// </summary>
    public class ClassifierResult
    {
        public ClassifierResult()
        {
        }

        public ClassifierResult(ClassificationResult[] classifications)
        {
            Classifications = classifications;
        }

        public ClassificationResult[] Classifications { get; set; }
    }

    /// <summary>
    /// One recognized document type, with the classifier's confidence.
    /// </summary>
    public class ClassificationResult
    {
        public string DocumentTypeId { get; set; }
        public string DocumentId { get; set; }
        public float Confidence { get; set; }
        public string ClassifierName { get; set; }
    }
}
