/*
 * Holds per-classifier taxonomy settings: document type mappings keyed by classifier id, minimum
 * confidences kept as whole-percent strings, and the document types each persisted classifier can
 * handle. Mapping lookups go by classifier id first, then by document type id, and return null
 * when either level is missing. Capabilities are added from a designer model item, replacing any
 * earlier list for the same persistence id, and can be checked or removed by that id. NormalizeId
 * and DenormalizeId move ids between quoted and unquoted forms.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.IntelligentOCR.Activities.Extensions;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Collections;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings
{
    internal class ClassifierTaxonomyConfiguration : ICapabilitiesConfiguration
    {
        public Dictionary<string, ClassifierTaxonomyMapping> TaxonomyMappings { get; set; }

        /// <summary>
        /// Values are whole-number percent strings, read by GetConfidenceNormalized.
        /// </summary>
        public Dictionary<string, string> ClassifierMinimumConfidence { get; set; }

        public Dictionary<string, string[]> DocumentTypesByPersistenceId { get; set; }

        public ClassifierTaxonomyConfiguration()
        {
            TaxonomyMappings = new Dictionary<string, ClassifierTaxonomyMapping>();
            ClassifierMinimumConfidence = new Dictionary<string, string>();
            DocumentTypesByPersistenceId = new Dictionary<string, string[]>();
        }

        public ClassifierDocumentTypeMapping GetDocumentTypeMappingOrDefault(string classifierId, string documentTypeId)
        {
            Check.NotEmpty(classifierId, nameof(classifierId));
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));

            if (TaxonomyMappings.TryGetValue(classifierId, out var taxonomyMapping) &&
                taxonomyMapping.DocumentTypeMappings.TryGetValue(documentTypeId, out var documentTypeMapping))
            {
                return documentTypeMapping;
            }

            return null;
        }

        public float GetConfidenceNormalized(string classifierId)
        {
            Check.NotEmpty(classifierId, nameof(classifierId));
            // The string is parsed as an invariant-culture integer and scaled to a fraction; for
            // example, "85" becomes 0.85. A missing classifier id throws KeyNotFoundException, and
            // a value such as "85.5" fails to parse.
            return int.Parse(ClassifierMinimumConfidence[classifierId], CultureInfo.InvariantCulture) * 0.01f;
        }

        public static string NormalizeId(string idMapping)
        {
            // Removes every double quote at either end while keeping any inside; for example,
            // "inv" in quotes becomes inv, and null stays null.
            return idMapping?.Trim('"');
        }

        public static string DenormalizeId(string idMapping)
        {
            if (idMapping == null)
            {
                return idMapping;
            }

            // Wraps the id in one pair of double quotes, so inv becomes "inv" and NormalizeId
            // turns it back.
            return "\"" + idMapping + "\"";
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var config = (ClassifierTaxonomyConfiguration)obj;
            // Equality covers the mappings and the confidences only; DocumentTypesByPersistenceId
            // is not compared.
            return DictionaryComparer.AreEqual(TaxonomyMappings, config.TaxonomyMappings) &&
              DictionaryComparer.AreEqual(ClassifierMinimumConfidence, config.ClassifierMinimumConfidence);
        }

        public override int GetHashCode()
        {
            // Not in use
            return 0;
        }

        public void RemoveCapabilities(string persistenceId)
        {
            // Removing an id that is not present does nothing.
            DocumentTypesByPersistenceId.Remove(persistenceId);
        }

        public async Task AddCapabilities(string persistenceId, System.Activities.Presentation.Model.ModelItem modelItem)
        {
            var capabilities = await modelItem.GetClassifierCapabilities().ConfigureAwait(false);
            // Overwrites any earlier list for this id with the document types taken from the model
            // item's classifier capabilities.
            DocumentTypesByPersistenceId[persistenceId] = capabilities.Select(c => c.DocumentType).ToArray();
        }

        public bool ContainsCapabilities(string persistenceId)
        {
            return DocumentTypesByPersistenceId.ContainsKey(persistenceId);
        }
    }
}
