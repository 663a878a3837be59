/*
 * Holds one extractor's field mappings for a single document type, keyed by field id, along with
 * the extractor's own document type id, and compares two such mappings by value.
 */
using System;
using System.Collections.Generic;
using UiPath.TorvaVio.Utils.Collections;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings
{
    internal class ExtractorDocumentTypeMapping
    {
        public ExtractorDocumentTypeMapping()
        {
            FieldMappings = new Dictionary<string, ExtractorTaxonomyFieldMapping>();
        }

        public Dictionary<string, ExtractorTaxonomyFieldMapping> FieldMappings { get; set; }

        public string ExtractorDocumentTypeId { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType())
            {
                return false;
            }

            ExtractorDocumentTypeMapping other = (ExtractorDocumentTypeMapping)obj;
            var idsEqual = string.Equals(
                ExtractorDocumentTypeId,
                other.ExtractorDocumentTypeId,
                StringComparison.OrdinalIgnoreCase);

            var fieldMappingsEqual = DictionaryComparer.AreEqual(FieldMappings, other.FieldMappings);

            return idsEqual && fieldMappingsEqual;
        }

        /// <summary>
        /// Every instance hashes to 0, which stays consistent with Equals whatever the id casing or
        /// dictionary contents are.
        /// </summary>
        public override int GetHashCode() => 0;
    }
}
