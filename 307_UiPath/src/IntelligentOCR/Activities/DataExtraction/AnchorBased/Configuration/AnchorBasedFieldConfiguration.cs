/*
 * Pairs a field id with its FieldDescriptor. Both are checked by Check on construction and cannot
 * be reassigned afterwards, since the properties are get-only.
 */
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased.Configuration
{
    internal class AnchorBasedFieldConfiguration
    {
        public string FieldId { get; }
        public FieldDescriptor FieldDescriptor { get; }

        public AnchorBasedFieldConfiguration(string fieldId, FieldDescriptor fieldDescriptor)
        {
            Check.NotEmpty(fieldId, nameof(fieldId));
            Check.NotNull(fieldDescriptor, nameof(fieldDescriptor));

            FieldId = fieldId;
            FieldDescriptor = fieldDescriptor;
        }
    }
}
