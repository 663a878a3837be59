using System.Collections.Generic;
using System.Linq;
using UiPath.TorvaVio.Data.Taxonomy;
using FieldType = UiPath.DocumentProcessing.Contracts.Taxonomy.FieldType;

namespace UiPath.TorvaVio.Data.Utils
{
    /// <summary>
    /// Contains extensions methods for the <see cref="DocumentTypeCollection"/> class.
    /// </summary>
    internal static class DocumentTypeCollectionExtensions
    {
        /// <returns>All 1st-level columns of Table type in all <paramref name="documentTypes"/></returns>
        public static IEnumerable<Field> GetColumnsOfTypeTable(IEnumerable<DocumentType> documentTypes)
        {
            // Only columns directly inside a top-level table field are returned. Deeper nesting is
            // not searched, and duplicates across document types are kept.
            return documentTypes.SelectMany(docType => docType.Fields)
                .Where(field => field.Type == FieldType.Table)
                .SelectMany(field => field.Components)
                .Where(c => c.Type == FieldType.Table);
        }
    }
}
