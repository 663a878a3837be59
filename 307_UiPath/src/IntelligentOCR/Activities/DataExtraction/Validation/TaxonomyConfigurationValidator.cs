/*
 * Checks whether classifier or extractor taxonomy configurations still cover the ids of a document
 * taxonomy, and returns false with a formatted resource message when they do not. Each overload
 * collects the taxonomy's ids and the configuration's mapped ids, passes both to GetStringDiff,
 * and treats a non-empty result as incompatibility. The extractor overloads count only fields
 * whose mapping has ShouldExtract set.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Collections;
using DocumentClassification = UiPath.IntelligentOCR.Activities.DocumentClassification;
using DocumentProcessing_Contracts = UiPath.DocumentProcessing.Contracts;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Validation
{
    internal static class TaxonomyConfigurationValidator
    {
        public static bool IsValid(
            DocumentClassification.TaxonomyMappings.ClassifierTaxonomyConfiguration configuration,
            DocumentTaxonomy taxonomy,
            string scopeName,
            out string message)
        {
            Check.NotNull(configuration, nameof(configuration));
            Check.NotNull(taxonomy, nameof(taxonomy));

            message = null;
            // An empty configuration has nothing to compare and counts as valid.
            if (configuration.TaxonomyMappings.Count == 0)
            {
                return true;
            }

            var documentTypeIds = taxonomy.DocumentTypes.Select(f => f.DocumentTypeId);
            foreach (var kvp in configuration.TaxonomyMappings)
            {
                // Only keys of document types flagged IsDocumentTypeIdMapped are compared. The
                // first classifier with a non-empty diff stops the loop, and its message names the
                // scope.
                var mappingDocTypeIds = kvp.Value.DocumentTypeMappings
                    .Where(dt => dt.Value.IsDocumentTypeIdMapped)
                    .Select(dt => dt.Key);

                var diff = documentTypeIds.GetStringDiff(mappingDocTypeIds);
                if (!string.IsNullOrEmpty(diff))
                {
                    message = string.Format(
                        UiPath_IntelligentOCR_Activities.ConfigurationIsIncompatible,
                        diff,
                        scopeName);

                    return false;
                }
            }

            return true;
        }

        public static bool IsValid(
            ImmutableArray<DocumentClassification.TaxonomyMappings.ClassifierDocumentTypeMapping> configuration,
            DocumentProcessing_Contracts.Taxonomy.DocumentTaxonomy taxonomy,
            out string message)
        {
            Check.NotNull(configuration, nameof(configuration));
            Check.NotNull(taxonomy, nameof(taxonomy));

            message = null;
            System.Collections.Generic.IEnumerable<string> documentTypeIds = taxonomy.DocumentTypes.Select(f => f.DocumentTypeId);
            // This overload compares OriginalDocumentTypeId values rather than dictionary keys.
            var mappingDocTypeIds = configuration
                .Where(c => c.IsDocumentTypeIdMapped)
                .Select(c => c.OriginalDocumentTypeId);

            var diff = documentTypeIds.GetStringDiff(mappingDocTypeIds);
            // The message is formatted even when the diff is empty, so callers should read it only
            // when the result is false.
            message = string.Format(
                UiPath_IntelligentOCR_Activities.ConfigurationIsIncompatible,
                diff,
                UiPath_IntelligentOCR_Activities.ClassifyDocumentScopeDisplayName);

            return string.IsNullOrEmpty(diff);
        }

        public static bool IsValid(
            ExtractorTaxonomyConfiguration configuration,
            DocumentTaxonomy taxonomy,
            out string message)
        {
            Check.NotNull(configuration, nameof(configuration));
            Check.NotNull(taxonomy, nameof(taxonomy));

            message = null;
            if (configuration.TaxonomyMappings.Count == 0)
            {
                return true;
            }

            // Document type ids and all field ids are joined into one sequence, so a single diff
            // covers both kinds of id.
            IEnumerable<string> documentTypeIds = taxonomy.DocumentTypes.Select(docType => docType.DocumentTypeId);
            IEnumerable<string> fieldsIds = taxonomy.EnumerateFields().Select(f => f.FieldId);
            var taxonomyIds = documentTypeIds.Concat(fieldsIds);
            // Pruning first means fields with ShouldExtract false count as unmapped, and the Any
            // filter drops a document type whose fields were all excluded.
            foreach (var kvp in configuration.ExcludeFieldsNotUsedInExtraction().TaxonomyMappings)
            {
                IEnumerable<string> mappingDocTypeIds = kvp.Value.DocumentTypeMappings
                    .Where(pair => pair.Value.FieldMappings.Any())
                    .Select(pair => pair.Key);

                IEnumerable<string> mappingFieldsIds = kvp.Value.DocumentTypeMappings
                    .SelectMany(docTypeMapping => docTypeMapping.Value.FieldMappings.Keys);

                var mappingTaxonomyIds = mappingDocTypeIds.Concat(mappingFieldsIds);
                var diff = taxonomyIds.GetStringDiff(mappingTaxonomyIds);
                if (!string.IsNullOrEmpty(diff))
                {
                    message = string.Format(
                        UiPath_IntelligentOCR_Activities.ExtractorsConfigurationIsIncompatible,
                        diff);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks one extractor against one document type. An extractor id absent from
        /// TaxonomyMappings throws from the dictionary indexer instead of returning false.
        /// </summary>
        public static bool IsValid(
            ExtractorTaxonomyConfiguration configuration,
            string extractor,
            DocumentProcessing_Contracts.Taxonomy.DocumentType documentType,
            out string message)
        {
            Check.NotNull(configuration, nameof(configuration));
            Check.NotNull(documentType, nameof(documentType));

            var fields = TaxonomyFieldIterator.Enumerate(documentType.Fields).Select(f => f.FieldId);

            if (!configuration.TaxonomyMappings[extractor].DocumentTypeMappings.TryGetValue(
                documentType.DocumentTypeId,
                out ExtractorDocumentTypeMapping foundMapping))
            {
                // When the document type has no mapping at all, its id alone goes into the message
                // as the difference.
                message = string.Format(UiPath_IntelligentOCR_Activities.ExtractorsConfigurationIsIncompatible, documentType.DocumentTypeId);
                return false;
            }

            // Only fields with ShouldExtract set count as mapped, while the document type's fields
            // come from TaxonomyFieldIterator.Enumerate.
            var mappingFieldIds = foundMapping.FieldMappings.Where(fm => fm.Value.ShouldExtract)
                .Select(fm => fm.Key);

            var diff = fields.GetStringDiff(mappingFieldIds);
            // As in the classifier overload, the message is set whether or not the diff is empty.
            message = string.Format(UiPath_IntelligentOCR_Activities.ExtractorsConfigurationIsIncompatible, diff);

            return string.IsNullOrEmpty(diff);
        }
    }
}
