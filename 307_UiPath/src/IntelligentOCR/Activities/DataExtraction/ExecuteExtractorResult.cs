/*
 * Holds one extractor's outcome for a run: its alias, its position among the configured
 * extractors, the fields requested, its result and the extraction time in milliseconds.
 */
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    internal class ExecuteExtractorResult
    {
        public string Alias { get; set; }
        public int OriginalExtractorOrder { get; set; }
        public ExtractorResult Result { get; set; }
        public Field[] RequestedFields { get; set; }
        public long ExtractionTimeMilliseconds { get; set; }
    }
}
