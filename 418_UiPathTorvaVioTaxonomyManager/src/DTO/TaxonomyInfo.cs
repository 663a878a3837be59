/*
 * Holds a taxonomy nested as group, then category, then document types. It also carries the
 * available field value types and the document groups. GetAllDocumentTypes flattens that nesting
 * into a single sequence.
 */
using System.Collections.Generic;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using System.Collections.Immutable;
using System.Linq;
using TaxonomyDocumentType = UiPath.TorvaVio.Data.Taxonomy.DocumentType;
using DocumentGroup = UiPath.TorvaVio.Data.Taxonomy.DocumentGroup;

namespace UiPath.TorvaVio.TaxonomyManager.DTO
{
    class TaxonomyInfo
    {
        public FieldType[] ValueTypes { get; set; }
        public ImmutableArray<DocumentGroup> Groups { get; set; }
        public TaxonomyDocumentTypeInfo[] Taxonomy { get; set; }

        public IEnumerable<TaxonomyDocumentType> GetAllDocumentTypes()
        {
            // Walks from groups to their categories and from categories to their types. If
            // Taxonomy is null this throws immediately. The result is lazy, so the arrays are only
            // read when it is enumerated.
            return Taxonomy.SelectMany(docTypeInfo => docTypeInfo.Categories).SelectMany(catInfo => catInfo.DocumentTypes);
        }
    }

    class TaxonomyDocumentTypeCategoryInfo
    {
        public string Category { get; set; }
        public TaxonomyDocumentType[] DocumentTypes { get; set; }
    }
    class TaxonomyDocumentTypeInfo
    {
        public string Group { get; set; }
        public TaxonomyDocumentTypeCategoryInfo[] Categories { get; set; }
    }

}
