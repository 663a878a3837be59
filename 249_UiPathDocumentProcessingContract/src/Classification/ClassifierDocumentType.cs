using System;

namespace UiPath.DocumentProcessing.Contracts.Classification
{
    /// <summary>
    /// A document type a classifier is asked to recognize, under the classifier's own id.
    /// </summary>
    public class ClassifierDocumentType
    {
        [Obsolete]
        public string DocumentTypeId { get; set; }
    }

    /// <summary>
    /// A document type that a classifier can recognize.
    /// </summary>
    public class ClassifierDocumentTypeCapability
    {
        public string DocumentType { get; set; }
    }
}
