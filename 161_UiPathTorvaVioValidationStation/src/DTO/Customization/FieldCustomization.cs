/*
 * Describes customization for one field: a required id, its allowed reference-editing
 * capabilities, and an optional default value.
 */
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.DTO.Customization
{
    internal enum EditReferenceCapabilities
    {
        Tokens = 1,
        Area = 2,
        Anchor = 3,
    }
  
    internal class FieldCustomization
    {
        public FieldCustomization(string fieldId, EditReferenceCapabilities[] editReferenceCapabilities, string defaultValue = null)
        {
            // Only the id is validated; the capabilities array reference is stored as passed, so
            // null or a shared array is kept.
            Check.NotEmpty(fieldId, nameof(fieldId));

            FieldId = fieldId;
            EditReferenceCapabilities = editReferenceCapabilities;
            DefaultValue = defaultValue;
        }

        public string FieldId { get; }
        public EditReferenceCapabilities[] EditReferenceCapabilities { get; }
        public string DefaultValue { get; }
    }
}
