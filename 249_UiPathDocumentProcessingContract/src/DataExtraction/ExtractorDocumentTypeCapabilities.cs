namespace UiPath.DocumentProcessing.Contracts.DataExtraction
{
    /// <summary>
    /// A document type that an extractor can extract, with the fields (and their components) it
    /// knows.
    /// </summary>
    public class ExtractorDocumentTypeCapabilities
    {
        public string DocumentTypeId { get; set; }
        public ExtractorFieldCapability[] Fields { get; set; }
    }

    public class ExtractorFieldCapability
    {
        public string FieldId { get; set; }
        public ExtractorFieldCapability[] Components { get; set; }
    }
}
