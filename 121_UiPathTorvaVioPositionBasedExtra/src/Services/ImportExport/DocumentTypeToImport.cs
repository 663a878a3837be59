/*
 * Holds the import plan for one document type: the type as it exists locally, the type read from
 * the package, the chosen operation, and which fields and table columns will be added to the
 * taxonomy or skipped. The constructor validates the combination, and the properties cannot be
 * reassigned afterwards, so the plan is fixed once built.
 */
using System.Collections.Generic;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    internal class DocumentTypeToImport
    {
        public DocumentType OriginalDocumentType { get; }
        public DocumentType ImportedDocumentType { get; }
        public DocTypeImportOperation Operation { get; }
        public IReadOnlyList<Field> FieldsToCreateInTaxonomy { get; }
        public IReadOnlyList<ColumnFieldInfo> ColumnsToCreateInTaxonomy { get; }
        public IReadOnlyList<Field> FieldsThatWillBeIgnored { get; }
        public IReadOnlyList<ColumnFieldInfo> ColumnsThatWillBeIgnored { get; }

        public DocumentTypeToImport(DocumentType originalDocumentType, DocumentType importedDocumentType,
            DocTypeImportOperation operation, IReadOnlyList<Field> fieldsToCreateInTaxonomy,
            IReadOnlyList<ColumnFieldInfo> columnsToCreateInTaxonomy,
            IReadOnlyList<Field> fieldsThatWillBeIgnored, IReadOnlyList<ColumnFieldInfo> columnsThatWillBeIgnored)
        {
            // A CreateNew operation has no local counterpart, so originalDocumentType must be
            // null; every other operation refers to an existing local type, so it must be
            // non-null.
            if (operation == DocTypeImportOperation.CreateNew)
            {
                Check.Condition(originalDocumentType == null,
                    $"Expecting {nameof(originalDocumentType)}==null for a {nameof(DocTypeImportOperation.CreateNew)} operation");
            }
            else
            {
                Check.NotNull(originalDocumentType, nameof(originalDocumentType));
            }

            // The four lists must be non-null but may be empty, for example when an imported type
            // adds nothing new and ignores nothing.
            Check.NotNull(importedDocumentType, nameof(importedDocumentType));
            Check.NotNull(fieldsToCreateInTaxonomy, nameof(fieldsToCreateInTaxonomy));
            Check.NotNull(columnsToCreateInTaxonomy, nameof(columnsToCreateInTaxonomy));
            Check.NotNull(fieldsThatWillBeIgnored, nameof(fieldsThatWillBeIgnored));
            Check.NotNull(columnsThatWillBeIgnored, nameof(columnsThatWillBeIgnored));

            OriginalDocumentType = originalDocumentType;
            ImportedDocumentType = importedDocumentType;
            Operation = operation;
            FieldsToCreateInTaxonomy = fieldsToCreateInTaxonomy;
            ColumnsToCreateInTaxonomy = columnsToCreateInTaxonomy;
            FieldsThatWillBeIgnored = fieldsThatWillBeIgnored;
            ColumnsThatWillBeIgnored = columnsThatWillBeIgnored;
        }
    }
}
