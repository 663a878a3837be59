/*
 * Groups one extractor's document type mappings by document type id and compares two groups by
 * dictionary contents.
 */
using System.Collections.Generic;

using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils.Collections;

using DocumentProcessing_Contracts = UiPath.DocumentProcessing.Contracts;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings
{
    internal class ExtractorTaxonomyMapping
    {
        public ExtractorTaxonomyMapping()
        {
            this.DocumentTypeMappings = new Dictionary<string, ExtractorDocumentTypeMapping>();
        }

        /// <summary>
        /// Keys are the document type ids that GetDocumentTypeMappingOrDefault looks up and that
        /// the validator compares against the taxonomy's document type ids.
        /// </summary>
        public Dictionary<string, ExtractorDocumentTypeMapping> DocumentTypeMappings { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType())
            {
                return false;
            }

            ExtractorTaxonomyMapping other = (ExtractorTaxonomyMapping)obj;
            return DictionaryComparer.AreEqual(this.DocumentTypeMappings, other?.DocumentTypeMappings);
        }

        /// <summary>
        /// Same constant hash as the other mapping types.
        /// </summary>
        public override int GetHashCode() => 0;
    }
}
