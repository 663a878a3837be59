/*
 * Detects document types whose columns are of type Table, using the columns returned by
 * DocumentTypeCollectionExtensions.GetColumnsOfTypeTable. It returns true and gives their ids
 * joined with ", ", for example "c1, c2"; otherwise it returns false and null.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.TorvaVio.Data.Utils;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    internal class TaxonomyValidator
    {
        public static bool HasColumnsOfTypeTable(IEnumerable<DocumentType> documentTypes, out string invalidColumnIds)
        {
            var invalidColumns = DocumentTypeCollectionExtensions.GetColumnsOfTypeTable(documentTypes);
            if (invalidColumns.Any())
            {
                invalidColumnIds = string.Join(", ", invalidColumns.Select(c => c.FieldId));
                return true;
            }
            else
            {
                invalidColumnIds = null;
                return false;
            }
        }

    }
}
