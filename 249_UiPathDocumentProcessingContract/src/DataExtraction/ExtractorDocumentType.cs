using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.DocumentProcessing.Contracts.DataExtraction
{
    /// <summary>
    /// The document type an extractor is asked to extract, with only the fields it should extract,
    /// under the extractor's own ids.
    /// </summary>
    public class ExtractorDocumentType
    {
        public string DocumentTypeId { get; set; }
        public Field[] Fields { get; set; }
    }
}
