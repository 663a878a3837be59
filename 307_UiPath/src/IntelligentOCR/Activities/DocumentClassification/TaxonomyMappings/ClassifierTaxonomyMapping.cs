/*
 * Holds one classifier's document type mappings keyed by document type id, compared by contents
 * through DictionaryComparer.
 */
using System.Collections.Generic;
using UiPath.TorvaVio.Utils.Collections;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings
{
    internal class ClassifierTaxonomyMapping
    {
        public Dictionary<string, ClassifierDocumentTypeMapping> DocumentTypeMappings { get; set; }

        public ClassifierTaxonomyMapping()
        {
            // Starts empty, so TryGetValue lookups from the taxonomy configuration work without a
            // null check.
            DocumentTypeMappings = new Dictionary<string, ClassifierDocumentTypeMapping>();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var mapping = (ClassifierTaxonomyMapping)obj;
            // Two mappings are equal when DictionaryComparer finds their dictionaries equal.
            return DictionaryComparer.AreEqual(DocumentTypeMappings, mapping?.DocumentTypeMappings);
        }

        public override int GetHashCode()
        {
            // not in use
            return 0;
        }
    }
}
