/*
 * Immutable id and name pair held by every DocumentType. Both must be non-empty, and both taxonomy
 * mappers copy the pair directly.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    internal class TypeField
    {
        public readonly string FieldId;
        public readonly string FieldName;

        public TypeField(string fieldId, string fieldName)
        {
            Check.NotEmpty(fieldId, nameof(fieldId));
            Check.NotEmpty(fieldName, nameof(fieldName));

            FieldId = fieldId;
            FieldName = fieldName;
        }
    }
}
