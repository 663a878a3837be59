/*
 * Holds the input for one unstructured-data extraction: the source as a UI node, text or file
 * path, tagged by InputType, plus the target schema and a delay.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    internal class ExtractUnstructuredDataData : IExtractUnstructuredDataData
    {
        public IUiNodeX Node { get; set; }
        public string Text { get; set; }
        public string FilePath { get; set; }
        public ExtractUnstructuredDataInputType InputType { get; set; }
        public string[] Schema { get; set; }
        public string SchemaAsCsvString { get; set; }
        public int DelayAfter { get; set; }
    }
}
