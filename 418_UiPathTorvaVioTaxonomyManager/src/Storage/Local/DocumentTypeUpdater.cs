/*
 * Validates and applies changes to the document types held in an immutable DocumentTaxonomy.
 * DeleteDocumentType and UpdateDocumentType never change the taxonomy they are given; each builds
 * a new one from an edited DocumentTypes list and passes Groups and SupportedLanguages through
 * unchanged. CheckDocumentType runs a contract-model document type through a fixed chain of
 * checks: group and category exist, the type and its fields exist when ids are given, the name is
 * unique, field ids and names are unique, set values are unique, and there are no multivalue
 * tables. All id, name, group and category matching goes through the one shared comparer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Collections;
using UiPath.TorvaVio.Utils.Comparison;

namespace UiPath.TorvaVio.TaxonomyManager.Storage.Local
{
    using Contracts = UiPath.DocumentProcessing.Contracts;

    internal static class DocumentTypeUpdater
    {
        /// <summary>
        /// Shared by every comparison in this class, so ids, names, groups and categories all match
        /// under the same rules.
        /// </summary>
        private static readonly OrdinalIgnoreCaseAndTrimSpacesComparer s_stringComparer = OrdinalIgnoreCaseAndTrimSpacesComparer.Instance;

        public static DocumentTaxonomy DeleteDocumentType(DocumentTaxonomy taxonomy, string documentTypeId)
        {
            Check.NotNull(taxonomy, nameof(taxonomy));
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            // The id must already exist. RemoveAll then drops every entry the comparer matches, so
            // duplicates of the id are all removed.
            Check.Condition(taxonomy.DocumentTypes.Any(t => s_stringComparer.Equals(t.DocumentTypeId, documentTypeId)), "documentTypeId not found");

            var documentTypes = taxonomy.DocumentTypes;
            return new DocumentTaxonomy(documentTypes.RemoveAll(t => s_stringComparer.Equals(t.DocumentTypeId, documentTypeId)), taxonomy.Groups, taxonomy.SupportedLanguages);
        }

        public static DocumentTaxonomy UpdateDocumentType(DocumentTaxonomy taxonomy, DocumentType documentType)
        {
            Check.NotNull(taxonomy, nameof(taxonomy));
            Check.NotNull(documentType, nameof(documentType));

            // Only the group and category are checked here. The other rules in CheckDocumentType
            // are not applied on this path.
            EnsureGroupAndCategoryExistInTaxonomy(taxonomy, TaxonomyModelMapper.Map(documentType));

            // A builder lets a matching entry be replaced in place, so it keeps its position. An
            // id with no match falls through and is appended at the end.
            var documentTypes = taxonomy.DocumentTypes.ToBuilder();

            for (int i = 0; i < documentTypes.Count; i++)
            {
                if (s_stringComparer.Equals(documentTypes[i].DocumentTypeId, documentType.DocumentTypeId))
                {
                    documentTypes[i] = documentType;
                    return new DocumentTaxonomy(documentTypes.ToImmutable(), taxonomy.Groups, taxonomy.SupportedLanguages);
                }
            }

            documentTypes.Add(documentType);
            return new DocumentTaxonomy(documentTypes.ToImmutable(), taxonomy.Groups, taxonomy.SupportedLanguages);
        }

        public static void CheckDocumentType(DocumentTaxonomy taxonomy, UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType documentType)
        {
            Check.NotNull(taxonomy, nameof(taxonomy));
            Check.NotNull(documentType, nameof(documentType));

            EnsureGroupAndCategoryExistInTaxonomy(taxonomy, documentType);

            // An empty id means a new type, so there is no stored type or field to match against.
            if (!string.IsNullOrEmpty(documentType.DocumentTypeId)) // update DocumentType
            {
                EnsureTypeAndFieldsExistInTaxonomy(taxonomy, documentType);
            }

            EnsureTypeNameIsUnique(taxonomy, documentType);
            EnsureFieldsAreUnique(documentType);
            EnsureSetValuesAreUnique(documentType);
            EnsureTablesAreNotMultivalue(documentType);
        }

        private static void EnsureGroupAndCategoryExistInTaxonomy(DocumentTaxonomy taxonomy, UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType documentType)
        {
            // The Contains test runs first so that Single always finds at least one group. Single
            // still throws if two groups share a name under the comparer.
            var found = taxonomy.Groups.Select(g => g.Name).Contains(documentType.Group, s_stringComparer) &&
                taxonomy.Groups.Single(g => s_stringComparer.Compare(g.Name, documentType.Group) == 0).Categories.Contains(documentType.Category, s_stringComparer);

            Check.Condition(found, "Document type group and category must already exist in the document taxonomy");
        }

        private static void EnsureTypeAndFieldsExistInTaxonomy(DocumentTaxonomy taxonomy, UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType model)
        {
            // Fails unless the id names a stored type, so existing is non-null for the walk below.
            var existing = taxonomy.FindDocumentType(model.DocumentTypeId);
            Check.Condition(existing != null, "Document type id {0} does not exist in current taxonomy", model.DocumentTypeId);

            // depth first search
            var stack = new Stack<(Contracts.Taxonomy.Field field, ImmutableArray<Field> fieldParent)>(model.Fields.Select(f => (f, existing.Fields)));
            // Collects every unknown id before failing, so one error reports all of them. Each
            // incoming field is paired with the sibling list at the same depth of the stored type.
            var allUnkonw = new List<string>();

            while (stack.Count > 0)
            {
                (var field, var fieldParent) = stack.Pop();

                // Fields without an id are new and are skipped along with their children. Children
                // of an unknown field are not visited either, because they have no stored list to
                // match against.
                if (!string.IsNullOrEmpty(field.FieldId))
                {
                    var existingField = fieldParent.FirstOrDefault(t => s_stringComparer.Equals(t.FieldId, field.FieldId));

                    if (existingField == null)
                    {
                        allUnkonw.Add(field.FieldId);
                    }
                    else
                    {
                        // push childrens
                        foreach (var child in field.Components)
                        {
                            // Example: incoming field "a" has component "x". Stored "a" exists but
                            // its components lack "x", so allUnkonw ends as ["x"].
                            stack.Push((child, existingField.Components));
                        }
                    }
                }
            }

            Check.Condition(!allUnkonw.Any(), $"Fields have an Id specified but don't exist on document type {existing.TypeField} : {StringUtils.Join(allUnkonw, ", ")}");
        }

        private static void EnsureTypeNameIsUnique(DocumentTaxonomy taxonomy, UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType model)
        {
            Check.NotEmpty(model.Name, "Document type names must not be empty");
            foreach (var dt in taxonomy.DocumentTypes)
            {
                // A matching name is allowed when the ids also match, which lets a type keep its
                // own name when it is updated.
                if (s_stringComparer.Equals(dt.Name, model.Name) && !s_stringComparer.Equals(dt.DocumentTypeId, model.DocumentTypeId))
                {
                    throw new InvalidOperationException("Document Type name must be unique. Type " + model.Name + " is already defined in Group " + dt.Group + ", Category " + dt.Category);
                }
            }
        }

        private static void EnsureFieldsAreUnique(UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType type)
        {
            CheckFieldIdsAreUnique(type);
            EnsureFieldNamesAreUnique(type);
        }

        internal static void CheckFieldIdsAreUnique(UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType type)
        {
            // Looks at top-level fields, their direct components (one level only) and the type
            // field. Empty ids are dropped so that several new fields do not collide. Example: two
            // components both with id "f1" produce the message "f1".
            var duplicates = type.Fields
                .Concat(type.Fields.SelectMany(f => f.Components))
                .Select(f => f.FieldId)
                .Concat(new string[] { type.TypeField.FieldId }) // Add this type field as well
                .Where(id => !string.IsNullOrEmpty(id))
                .GroupBy(f => f, s_stringComparer)
                .Where(f => f.Count() > 1)
                .Select(g => g.Key);

            var message = StringUtils.Join(duplicates, Environment.NewLine);
            Check.Condition(string.IsNullOrWhiteSpace(message), "Duplicate FieldIds detected " + message);
        }

        private static void EnsureFieldNamesAreUnique(UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType type)
        {
            // The type field's name is reserved, but this is checked only against top-level
            // fields.
            Check.Condition(type.Fields.All(f => !s_stringComparer.Equals(f.FieldName, type.TypeField.FieldName)),
                "Document Type contains a reserved type field with name '" + type.TypeField.FieldName + "'. This name must not be used for regular fields. Please change the name of the field that " +
                "has the same name to something different");

            // Names must be unique within each sibling list only, so a component may share a name
            // with a top-level field or with a component of another field.
            CheckFieldNamesAreUnique(type.Fields);

            foreach (var field in type.Fields)
            {
                CheckFieldNamesAreUnique(field.Components);
            }
        }

        private static void CheckFieldNamesAreUnique(Contracts.Taxonomy.Field[] fields)
        {
            if (fields == null || fields.Length == 0)
            {
                return;
            }

            // Each duplicate is listed as its name followed by its ids, for example "Total a1,a2",
            // one per line.
            var message = StringUtils.Join(fields
                .GroupBy(f => f.FieldName, s_stringComparer)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key + " " + StringUtils.Join(g.Select(f => f.FieldId), ",")),
                Environment.NewLine);

            Check.Condition(string.IsNullOrWhiteSpace(message), "Duplicate Field Names detected {0}", message);
        }

        private static void EnsureSetValuesAreUnique(UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType type)
        {
            // Finds the first field, top-level or direct component, whose SetValues are not a set
            // under the comparer.
            var invalidField = type.Fields.Concat(type.Fields.SelectMany(f => f.Components))
                    .Select(f => new { Name = f.FieldName, Values = f.SetValues })
                    .FirstOrDefault(f => !f.Values.IsSet(s_stringComparer));

            if (invalidField != null)
            {
                var msg = $"The field '{invalidField.Name}' contains duplicate values inside its set '{StringUtils.Join(invalidField.Values, ", ")}'";
                Check.Condition(invalidField == null, msg);
            }
        }

        private static void EnsureTablesAreNotMultivalue(Contracts.Taxonomy.DocumentType documentType)
        {
            // Only top-level fields are checked. Components are not.
            foreach (var field in documentType.Fields)
            {
                EnusreFieldIsNotMultivalueTable(documentType, field);
            }
        }

        private static void EnusreFieldIsNotMultivalueTable(Contracts.Taxonomy.DocumentType documentType, Contracts.Taxonomy.Field field)
        {
            if (field.Type == Contracts.Taxonomy.FieldType.Table && field.IsMultiValue)
            {
                throw new InvalidOperationException("'" + documentType.Name + "' document type contains an invalid field '" + field.FieldName + "', multivalue tables are not supported.");
            }
        }
    }
}
