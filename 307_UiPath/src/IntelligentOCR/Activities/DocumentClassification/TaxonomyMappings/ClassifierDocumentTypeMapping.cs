/*
 * Relates a document type id to a classifier's own id for that type, with value equality over all
 * three properties.
 */
namespace UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings
{
    internal class ClassifierDocumentTypeMapping
    {
        public string OriginalDocumentTypeId { get; set; }

        public string ClassifierDocumentTypeId { get; set; }

        /// <summary>
        /// Stored with the pair and compared in Equals like the two ids.
        /// </summary>
        public bool IsDocumentTypeIdMapped { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var classifierDocumentTypeMapping = (ClassifierDocumentTypeMapping)obj;
            return IsDocumentTypeIdMapped.Equals(classifierDocumentTypeMapping.IsDocumentTypeIdMapped)
              && string.Equals(ClassifierDocumentTypeId, classifierDocumentTypeMapping.ClassifierDocumentTypeId)
              && string.Equals(OriginalDocumentTypeId, classifierDocumentTypeMapping.OriginalDocumentTypeId);
        }

        public override int GetHashCode()
        {
            // Every instance hashes to 0, which still gives equal objects equal hashes but puts
            // all of them in one bucket of a hashed collection.
            return 0;
        }
    }
}
