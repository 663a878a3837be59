/*
 * Stores, per extractor, how taxonomy document types and fields map to the extractor's own ids,
 * along with each extractor's minimum confidence, its aliases and the document type options read
 * from its capabilities. Lookups go from extractor id to document type id to field id through
 * three nested dictionaries, and return null when any level is missing.
 * ExcludeFieldsNotUsedInExtraction builds a pruned copy that keeps only fields marked for
 * extraction, and the validator uses that copy before comparing ids against a taxonomy. Capability
 * options are added, checked and removed by persistence id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.IntelligentOCR.Activities.Extensions;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Collections;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings
{
    internal class ExtractorTaxonomyConfiguration : ICapabilitiesConfiguration
    {
        public ExtractorTaxonomyConfiguration()
        {
            TaxonomyMappings = new Dictionary<string, ExtractorTaxonomyMapping>();
            ExtractorMinimumConfidence = new Dictionary<string, string>();
            ExtractorsAliases = new Dictionary<string, string>();
        }

        public Dictionary<string, ExtractorTaxonomyMapping> TaxonomyMappings { get; set; }

        public Dictionary<string, string> ExtractorMinimumConfidence { get; set; }

        public Dictionary<string, string> ExtractorsAliases { get; set; }

        /// <summary>
        /// Filled by AddCapabilities and keyed by persistence id. It is not part of Equals and is
        /// not carried into the copy made by ExcludeFieldsNotUsedInExtraction.
        /// </summary>
        public Dictionary<string, TaxonomyOption[]> DocumentTypeOptionsByExtractor { get; set; } = new Dictionary<string, TaxonomyOption[]>();

        public ExtractorTaxonomyFieldMapping GetFieldMappingOrDefault(
            string extractorId,
            string documentTypeId,
            string fieldId)
        {
            Check.NotEmpty(extractorId, nameof(extractorId));
            Check.NotEmpty(extractorId, nameof(documentTypeId));
            Check.NotEmpty(extractorId, nameof(fieldId));

            // Reuses the two-level lookup, so a missing extractor or document type also yields
            // null here rather than an exception.
            var mapping = GetDocumentTypeMappingOrDefault(extractorId, documentTypeId);
            if (mapping != null && mapping.FieldMappings.TryGetValue(fieldId, out ExtractorTaxonomyFieldMapping fieldMapping))
            {
                return fieldMapping;
            }

            return null;
        }

        public ExtractorDocumentTypeMapping GetDocumentTypeMappingOrDefault(
            string extractorId,
            string documentTypeId)
        {
            Check.NotEmpty(extractorId, nameof(extractorId));
            Check.NotEmpty(extractorId, nameof(documentTypeId));

            // Both TryGetValue lookups must succeed; a miss at either level returns null.
            if (TaxonomyMappings.TryGetValue(extractorId, out ExtractorTaxonomyMapping extractorTaxonomyMapping) &&
                extractorTaxonomyMapping.DocumentTypeMappings.TryGetValue(
                    documentTypeId,
                    out ExtractorDocumentTypeMapping docTypeMapping))
            {
                return docTypeMapping;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds all three levels as new dictionaries, so the original configuration is left
        /// unchanged, but the field mapping objects themselves are reused, not copied. A document
        /// type whose fields all have ShouldExtract false stays in the result with an empty
        /// FieldMappings.
        /// </summary>
        public ExtractorTaxonomyConfiguration ExcludeFieldsNotUsedInExtraction()
        {
            Dictionary<string, ExtractorTaxonomyMapping> extractorTaxonomyMappings =
                new Dictionary<string, ExtractorTaxonomyMapping>();

            foreach (var extractorMapping in TaxonomyMappings)
            {
                Dictionary<string, ExtractorDocumentTypeMapping> documentTypeMappings =
                    new Dictionary<string, ExtractorDocumentTypeMapping>();
                foreach (var docTypeMapping in extractorMapping.Value.DocumentTypeMappings)
                {
                    Dictionary<string, ExtractorTaxonomyFieldMapping> fieldMappingsDic =
                        new Dictionary<string, ExtractorTaxonomyFieldMapping>();
                    foreach (var fieldMapping in
                        docTypeMapping.Value.FieldMappings.Where(fm => fm.Value.ShouldExtract))
                    {
                        fieldMappingsDic.Add(fieldMapping.Key, fieldMapping.Value);
                    }

                    documentTypeMappings.Add(
                        docTypeMapping.Key,
                        new ExtractorDocumentTypeMapping
                        {
                            ExtractorDocumentTypeId = docTypeMapping.Value.ExtractorDocumentTypeId,
                            FieldMappings = fieldMappingsDic
                        });
                }

                extractorTaxonomyMappings.Add(
                    extractorMapping.Key,
                    new ExtractorTaxonomyMapping { DocumentTypeMappings = documentTypeMappings });
            }

            // The confidence and alias dictionaries are the same instances as in this
            // configuration, so a change made through either object shows in both.
            // DocumentTypeOptionsByExtractor starts empty in the copy.
            return new ExtractorTaxonomyConfiguration
                       {
                           ExtractorMinimumConfidence = ExtractorMinimumConfidence,
                           ExtractorsAliases = ExtractorsAliases,
                           TaxonomyMappings = extractorTaxonomyMappings
                       };
        }

        /// <summary>
        /// Stored confidences are whole-number percentages, so "80" parses to 80 and becomes 0.8f.
        /// An unknown extractor id throws from the dictionary indexer, and a non-integer value
        /// throws from int.Parse.
        /// </summary>
        public float GetConfidenceNormalized(string extractorId)
        {
            Check.NotEmpty(extractorId, nameof(extractorId));
            return int.Parse(ExtractorMinimumConfidence[extractorId], CultureInfo.InvariantCulture) * 0.01f;
        }

        /// <summary>
        /// Trim removes every leading and trailing double quote, so "\"Invoice\"" becomes
        /// "Invoice"; a null id passes through as null.
        /// </summary>
        public static string NormalizeId(string idMapping)
        {
            if (idMapping == null)
            {
                return null;
            }

            return idMapping.Trim('"');
        }

        /// <summary>
        /// Reverses NormalizeId for an unquoted id: "Invoice" becomes "\"Invoice\"".
        /// </summary>
        public static string DenormalizeId(string idMapping)
        {
            if (idMapping == null)
            {
                return null;
            }

            return $"\"{idMapping}\"";
        }

        /// <summary>
        /// Dictionary contents are compared through DictionaryComparer, and
        /// DocumentTypeOptionsByExtractor is left out of the comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType())
            {
                return false;
            }

            ExtractorTaxonomyConfiguration other = (ExtractorTaxonomyConfiguration)obj;
            var mappingsEquals = DictionaryComparer.AreEqual(TaxonomyMappings, other.TaxonomyMappings);
            var extractorsMinConfidenceEquals =
                DictionaryComparer.AreEqual(ExtractorMinimumConfidence, other.ExtractorMinimumConfidence);

            var extractorsAliasesEquals = DictionaryComparer.AreEqual(ExtractorsAliases, other.ExtractorsAliases);

            return mappingsEquals && extractorsMinConfidenceEquals && extractorsAliasesEquals;
        }

        /// <summary>
        /// A constant hash keeps GetHashCode consistent with the value-based Equals.
        /// </summary>
        public override int GetHashCode() => 0;

        public void RemoveCapabilities(string persistenceId)
        {
            // The null-conditional tolerates the options dictionary having been set to null, and
            // removing an absent id does nothing.
            DocumentTypeOptionsByExtractor?.Remove(persistenceId);
        }

        public async Task AddCapabilities(string persistenceId, System.Activities.Presentation.Model.ModelItem modelItem)
        {
            var capabilities = await (modelItem.GetCapabilities()).ConfigureAwait(false);
            // Capabilities without a Fields collection are dropped before conversion, and the
            // result replaces any earlier entry for the same persistence id.
            DocumentTypeOptionsByExtractor[persistenceId] = capabilities.Where(capability => capability.Fields != null)
                .Select(TaxonomyOption.FromExtractorDocumentTypeCapabilities).ToArray();
        }

        public bool ContainsCapabilities(string persistenceId)
        {
            return DocumentTypeOptionsByExtractor.ContainsKey(persistenceId);
        }
    }
}
