/*
 * Maps one taxonomy field id to the extractor's field id and records whether that field should be
 * extracted. Equality covers all three values.
 */
using System;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings
{
    internal class ExtractorTaxonomyFieldMapping
    {
        public string OriginalTaxonomyFieldId { get; set; }

        public string ExtractorTaxonomyFieldId { get; set; }

        public bool ShouldExtract { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj) || GetType() != obj.GetType())
            {
                return false;
            }

            ExtractorTaxonomyFieldMapping other = (ExtractorTaxonomyFieldMapping)obj;

            // Both ids compare case-insensitively, so "Total" and "total" match, while
            // ShouldExtract must be identical.
            var idsEquals = string.Equals(
                OriginalTaxonomyFieldId,
                other.OriginalTaxonomyFieldId,
                StringComparison.OrdinalIgnoreCase)
                       && string.Equals(
                           ExtractorTaxonomyFieldId,
                           other.ExtractorTaxonomyFieldId,
                           StringComparison.OrdinalIgnoreCase);

            return idsEquals && ShouldExtract.Equals(other.ShouldExtract);
        }

        /// <summary>
        /// Constant hash, consistent with Equals.
        /// </summary>
        public override int GetHashCode() => 0;
    }
}
