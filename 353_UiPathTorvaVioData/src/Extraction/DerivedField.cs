/*
 * Pairs a field id, which must be non-empty, with a string value; a null value is stored as an
 * empty string.
 */
using System;

using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal class DerivedField
    {
        public readonly string FieldId;
        public readonly string Value;

        public DerivedField(string fieldId, string value)
        {
            Check.NotEmpty(fieldId, nameof(fieldId));

            FieldId = fieldId;
            Value = value ?? String.Empty;
        }
    }
}
