/*
 * Builds the list of document type fields an extractor can return, by applying the extractor's
 * taxonomy mapping to the taxonomy fields of one document type. Each field is cloned before its id
 * is renamed, so the taxonomy stays untouched. A field is kept only when it has a mapping entry,
 * is marked to extract and is not a checkbox. The returned document type id comes from the mapping
 * when one is set, and otherwise from the original id.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Capabilities
{
    internal static class CapabilitiesProvider
    {
        public static ExtractorDocumentType GetCapabilities(string extractorId, string originalDocumentTypeId, DocumentTaxonomy taxonomy, ExtractorTaxonomyConfiguration taxonomyConfiguration)
        {
            Check.NotEmpty(extractorId, nameof(extractorId));
            Check.NotEmpty(originalDocumentTypeId, nameof(originalDocumentTypeId));
            Check.NotNull(taxonomy, nameof(taxonomy));
            Check.NotNull(taxonomyConfiguration, nameof(taxonomyConfiguration));

            // With no mapping, the field list stays empty and the original document type id is
            // used.
            var mapping = taxonomyConfiguration.GetDocumentTypeMappingOrDefault(extractorId, originalDocumentTypeId);
            var fields = new List<Field>();

            var originalFields = taxonomy.GetFields(originalDocumentTypeId);
            if (mapping != null)
            {
                foreach (var originalField in originalFields)
                {
                    var mappedFields = GetMappedFields(originalField.Components, mapping.FieldMappings);
                    // A root field is added on its own when none of its components map and it is
                    // mapped itself and is extractable.
                    if (mappedFields.IsNullOrEmpty())
                    {
                        fields.AddRange(GetMappedFields(new[] { originalField }, mapping.FieldMappings));
                    }
                    else
                    {
                        // When any components map, the root is added instead, carrying only those
                        // components. This indexer throws if the root field id has no mapping entry.
                        var mappedRootField = GetMappedField(mapping.FieldMappings[originalField.FieldId], originalField);
                        mappedRootField.Components = mappedFields.ToArray();

                        fields.Add(mappedRootField);
                    }
                }
            }

            // Example: a mapping with an empty ExtractorDocumentTypeId, or no mapping at all,
            // falls back to originalDocumentTypeId before normalizing.
            var extractorDocumentTypeId = string.IsNullOrEmpty(mapping?.ExtractorDocumentTypeId) ? originalDocumentTypeId : mapping.ExtractorDocumentTypeId;

            return new ExtractorDocumentType
            {
                DocumentTypeId = ExtractorTaxonomyConfiguration.NormalizeId(extractorDocumentTypeId),
                Fields = fields.ToArray()
            };
        }

        private static Field GetMappedField(ExtractorTaxonomyFieldMapping fieldMapping, Field field)
        {
            var result = SerializationUtils.Clone(field); // Clone so we don't modify the original taxonomy field.

            // An empty target id keeps the cloned field's own id.
            if (!string.IsNullOrEmpty(fieldMapping.ExtractorTaxonomyFieldId))
            {
                result.FieldId = ExtractorTaxonomyConfiguration.NormalizeId(fieldMapping.ExtractorTaxonomyFieldId);
            }

            return result;
        }

        private static IEnumerable<Field> GetMappedFields(IEnumerable<Field> fields, IDictionary<string, ExtractorTaxonomyFieldMapping> fieldMappings)
        {
            // A null component list counts as empty, so root fields without components reach the
            // root-only branch.
            fields = fields ?? Enumerable.Empty<Field>();

            foreach (var field in fields)
            {
                // A missing key leaves fieldMapping null, and the field is skipped rather than
                // throwing.
                fieldMappings.TryGetValue(field.FieldId, out var fieldMapping);

                if (fieldMapping != null && fieldMapping.ShouldExtract && field.Type != FieldType.Checkbox)
                {
                    yield return GetMappedField(fieldMapping, field);
                }
            }
        }
    }
}
