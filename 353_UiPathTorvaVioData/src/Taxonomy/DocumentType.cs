/*
 * Immutable description of one document type, holding its id, grouping strings, type field and
 * field tree. The constructor requires a non-empty id and name and an initialized Fields array.
 * Group, Category and OptionalUniqueIdentifier are stored unchecked and may be null or empty.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    internal class DocumentType
    {
        public readonly string DocumentTypeId;
        public readonly string Group;
        public readonly string Category;
        public readonly string Name;
        public readonly string OptionalUniqueIdentifier;
        public readonly TypeField TypeField;
        public readonly ImmutableArray<Field> Fields;

        public DocumentType(string documentTypeId, string group, string category, string name, string optionalUniqueIdentifier, TypeField typeField, ImmutableArray<Field> fields)
        {
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            Check.NotEmpty(name, nameof(name));
            // A default ImmutableArray throws when it is enumerated. EnumerateFields and both
            // taxonomy mappers enumerate Fields, so a default array is rejected here, before any
            // of them runs.
            Check.Condition(!fields.IsDefault, "Invalid fields array");

            DocumentTypeId = documentTypeId;
            Group = group;
            Category = category;
            Name = name;
            OptionalUniqueIdentifier = optionalUniqueIdentifier;
            TypeField = typeField;
            Fields = fields;
        }
    }
}
