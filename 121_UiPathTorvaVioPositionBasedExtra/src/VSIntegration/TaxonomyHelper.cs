/*
 * Builds a reduced taxonomy for template editing from an existing one. It picks one document type
 * by id, ignoring case, and returns a new taxonomy that holds only a rebuilt copy of that type and
 * one group made from it, keeping the original's supported languages and data contract version.
 * The rebuilt type gets one evidence text field per page, placed ahead of its own fields. Each of
 * its own fields becomes text, or a table whose column components become text, and every one is
 * marked as requiring a reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers;
using Resources = UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties.TemplateManager;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration
{
    internal static class TaxonomyHelper
    {
        public static DocumentTaxonomy CreateTemplateManagerTaxonomy(DocumentTaxonomy originalTaxonomy, string documentTypeId, int numberOfPages)
        {
            // Single throws if no type matches the id or if more than one does, so "Invoice" and
            // "invoice" in the same taxonomy would make this fail.
            var docType = originalTaxonomy.DocumentTypes.Single(d => string.Equals(d.DocumentTypeId, documentTypeId, StringComparison.OrdinalIgnoreCase));

            var taxonomy = new DocumentTaxonomy
            {
                DocumentTypes = new[] { CreateModifiedDoctype(docType, numberOfPages) },
                Groups = new[] { CreateGroupForDocumenType(docType) },
                SupportedLanguages = originalTaxonomy.SupportedLanguages,
                DataContractVersion = originalTaxonomy.DataContractVersion,
            };
            return taxonomy;
        }

        private static DocumentType CreateModifiedDoctype(DocumentType docType, int numberOfPages)
        {
            return new DocumentType
            {
                Category = docType.Category,
                Name = docType.Name,
                DocumentTypeId = docType.DocumentTypeId,
                TypeField = docType.TypeField,
                Group = docType.Group,
                OptionalUniqueIdentifier = docType.OptionalUniqueIdentifier,
                Fields =
                    CreateEvidenceFields(numberOfPages)
                    .Union(docType.Fields.Select(CreateModifiedField))
                    .ToArray(),
            };
        }

        private static IEnumerable<Field> CreateEvidenceFields(int numberOfPages)
        {
            // Ids use the zero-based page while the display name uses page + 1, so 2 pages give
            // ids for pages 0 and 1 named with 1 and 2. Zero pages gives no evidence fields, and a
            // negative count makes Enumerable.Range throw.
            return Enumerable.Range(0, numberOfPages).Select(page =>
                new Field
                {
                    FieldId = IntegrationConventions.GetPageEvidenceFieldId(page),
                    FieldName = string.Format(Resources.PageXMatchingInfo, page + 1),
                    Type = FieldType.Text,
                    IsMultiValue = false,
                    Components = new Field[0],
                    SetValues = new string[0],
                    Metadata = new[] { new MetadataEntry { Key = "RequiresReference", Value = "true" } },
                });
        }

        private static Field CreateModifiedField(Field field)
        {
            // Every non-table field, whatever its original type, becomes a multi-value field.
            if (field.Type != FieldType.Table)
            {
                return CreateModifiedRegularField(field, multiValue: true);
            }

            return CreateModifiedTableField(field);
        }

        private static Field CreateModifiedRegularField(Field field, bool multiValue)
        {
            // The type is forced to Text, and the original metadata is replaced by the single
            // RequiresReference entry.
            return new Field
            {
                FieldId = field.FieldId,
                FieldName = field.FieldName,
                Type = FieldType.Text,
                IsMultiValue = multiValue,
                Components = field.Components,
                SetValues = field.SetValues,
                Metadata = new[] { new MetadataEntry { Key = "RequiresReference", Value = "true" } },
                DeriveFieldsFormat = field.DeriveFieldsFormat,
            };
        }

        /// <summary>
        /// The table itself stays single-value, and each of its components is rebuilt as a
        /// single-value text field.
        /// </summary>
        private static Field CreateModifiedTableField(Field field)
        {
            return new Field
            {
                FieldId = field.FieldId,
                FieldName = field.FieldName,
                Type = FieldType.Table,
                Components = field.Components.Select(component => CreateModifiedRegularField(component, false)).ToArray(),
                IsMultiValue = false,
                SetValues = field.SetValues,
                Metadata = new[] { new MetadataEntry { Key = "RequiresReference", Value = "true" } },
                DeriveFieldsFormat = field.DeriveFieldsFormat,
            };
        }

        private static DocumentGroup CreateGroupForDocumenType(DocumentType docType)
        {
            return new DocumentGroup { Name = docType.Group, Categories = new[] { docType.Category } };
        }
    }
}
