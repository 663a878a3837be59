/*
 * Bundles the automatic extraction result, the validated extraction result and a document taxonomy
 * into one object.
 */
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.DocumentUnderstanding.Contracts.Results
{
    public class ValidatedExtractedData
    {
        public ExtractionResult AutomaticExtractedResults { get; set; }

        public ExtractionResult ValidatedExtractedResults { get; set; }

        public DocumentTaxonomy Taxonomy { get; set; }
    }
}
