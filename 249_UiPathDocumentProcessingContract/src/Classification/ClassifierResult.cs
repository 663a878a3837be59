using UiPath.DocumentProcessing.Contracts.Results;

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
}
