/*
 * Flattens taxonomy fields with their nested Components into one sequence through TreeIterator and
 * searches it by field id.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils.Collections;

namespace UiPath.TorvaVio.Data.Utils
{
    internal static class TaxonomyFieldIterator
    {
        public static IEnumerable<Field> Enumerate(IEnumerable<Field> collection)
        {
            return TreeIterator.EnumerateTree(collection, (Field field) => field.Components);
        }

        public static Field FindFieldOrDefault(this DocumentTaxonomy taxonomy, string documentTypeId, string fieldId)
        {
            // Returns the first field, in TreeIterator's order, whose FieldId matches ignoring
            // case with ordinal comparison, or null when none matches.
            return TreeIterator.EnumerateTree<Field>(taxonomy.GetFields(documentTypeId), (Field field) => field.Components).FirstOrDefault((Field f) => f.FieldId.Equals(fieldId, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
