/*
 * Pairs a document type id with its anchor-based field configurations. Both are checked once in
 * the constructor and exposed read-only, but the array is stored as passed, so the caller's later
 * changes to its elements show through.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased.Configuration
{
    internal class AnchorBasedDocumentTypeConfiguration
    {
        public string DocumentTypeId { get; }
        public AnchorBasedFieldConfiguration[] FieldDescriptors { get; }

        public AnchorBasedDocumentTypeConfiguration(string documentTypeId, AnchorBasedFieldConfiguration[] fieldDescriptors)
        {
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            Check.NotNull(fieldDescriptors, nameof(fieldDescriptors));

            DocumentTypeId = documentTypeId;
            FieldDescriptors = fieldDescriptors;
        }
    }
}
