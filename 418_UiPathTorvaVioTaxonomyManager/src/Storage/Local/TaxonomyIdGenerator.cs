/*
 * Fills in missing ids on a contract DocumentType in place: the type id from its name, group and
 * category, the type field's id, and field ids at every level of nested Components. Ids that are
 * already set are kept. Field ids derive from a parent prefix, which is the type id for top-level
 * fields and the parent's generated id for components, walked with an explicit stack.
 */
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.TaxonomyManager.Storage.Local
{
    internal class TaxonomyIdGenerator
    {
        public static void MakeIdsForNewObjects(DocumentType docType)
        {
            Check.NotNull(docType, nameof(docType));
            Check.NotNull(docType.TypeField, nameof(docType.TypeField));

            // IsNullOrEmpty treats only null or "" as missing, so an id made only of spaces is
            // kept.
            if (string.IsNullOrEmpty(docType.DocumentTypeId))
            {
                docType.DocumentTypeId = TaxonomyIdBuilder.MakeDocumentTypeId(
                    docType.Name, docType.Group, docType.Category);
            }

            var typeField = docType.TypeField;
            if (string.IsNullOrEmpty(typeField.FieldId))
            {
                // This uses DocumentTypeId after the step above, so a newly generated type id
                // already serves as this field's prefix.
                typeField.FieldId = TaxonomyIdBuilder.MakeFieldId(
                    docType.DocumentTypeId, typeField.FieldName);
            }

            MakeIdsForNewFields(docType.Fields, docType.DocumentTypeId);
        }

        private static void MakeIdsForNewFields(Field[] fields, string prefix)
        {
            // With no fields there is nothing to do, and the prefix is only checked when fields
            // exist.
            if (fields == null || fields.Length == 0)
            {
                return;
            }

            Check.NotEmpty(prefix, nameof(prefix));

            // Each stack entry pairs a field with its parent prefix. Pop order reverses the input,
            // but each id depends only on its prefix and the field's name, so the order does not
            // change the results.
            var q = new System.Collections.Generic.Stack<(Field, string)>(fields.Select(f => (f, prefix)));
            while (q.Count > 0)
            {
                var (field, docTypeId) = q.Pop();
                
                // This is computed even when the field already has an id, and it becomes the
                // children's prefix. For example, a field named "Total" with existing id "X" under
                // type "T" passes MakeFieldId("T","Total") to its components, not "X".
                var generatedFieldId = TaxonomyIdBuilder.MakeFieldId(docTypeId, field.FieldName);

                if (string.IsNullOrEmpty(field.FieldId))
                {
                    field.FieldId = generatedFieldId;
                }

                if (field.Components != null && field.Components.Length > 0)
                {
                    foreach (var fieldTuple in field.Components.Select(f => (f, generatedFieldId)))
                    {
                        q.Push(fieldTuple);
                    }
                }
            }
        }
    }
}
