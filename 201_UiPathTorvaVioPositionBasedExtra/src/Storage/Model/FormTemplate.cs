/*
 * Describes a stored form: its document type, id, name, source file extension and page templates.
 * Instances are never changed; the With methods return new templates, and WithDocumentTypeId also
 * rewrites the field ids inside every page so they follow the new document type. All text values
 * given to the constructor and the page list must be non-empty.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    internal class FormTemplate
    {
        public string DocumentTypeId { get; }
        public string FormId { get; }
        public string FormName { get; }
        public string OriginalFileExtension { get; }
        public ImmutableArray<PageTemplate> Pages { get; }

        public FormTemplate(
            string documentTypeId,
            string formId,
            string formName,
            string originalFileExtension,
            ImmutableArray<PageTemplate> pages)
        {
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            Check.NotEmpty(formId, nameof(formId));
            Check.NotEmpty(formName, nameof(formName));
            Check.NotEmpty(pages, nameof(pages));
            Check.NotEmpty(originalFileExtension, nameof(originalFileExtension));

            DocumentTypeId = documentTypeId;
            FormId = formId;
            FormName = formName;
            Pages = pages;
            // Stored without leading dots, so ".pdf" and "pdf" both become "pdf"; later copies
            // pass the trimmed value back in, where trimming changes nothing.
            OriginalFileExtension = originalFileExtension.TrimStart('.');
        }

        /// <summary>
        /// Every occurrence of the old id inside a field id is replaced, e.g. with old "inv" and
        /// new "bill", field "inv.total" becomes "bill.total". Table ids and header ids are renamed
        /// the same way, while boxes, cells, evidence, size and skew angle are carried over
        /// unchanged.
        /// </summary>
        public FormTemplate WithDocumentTypeId(string newDocTypeId)
        {
            var oldId = DocumentTypeId;
            var newPages = ImmutableArray.CreateBuilder<PageTemplate>();
            foreach (var page in Pages)
            {
                var newFields = 
                    page.Fields
                        .Select(f => new FieldTemplate(f.Field.Replace(oldId, newDocTypeId), f.Box))
                        .ToImmutableArray();

                var newTables = page.Tables
                    .Select(
                        t => new TableTemplate(
                            t.FieldId.Replace(oldId, newDocTypeId),
                            t.Headers.Select(
                                h => new TableHeaderTemplate(
                                    h.FieldId.Replace(oldId, newDocTypeId),
                                    h.Box)).ToImmutableArray(),
                            t.Cells))
                    .ToImmutableArray();

                newPages.Add(page.WithFieldsAndTables(newFields, newTables));
            }

            return new FormTemplate(newDocTypeId, FormId, FormName, OriginalFileExtension, newPages.ToImmutable());
        }

        public FormTemplate WithFormId(string formId) =>
            new FormTemplate(DocumentTypeId, formId, FormName, OriginalFileExtension, Pages);

        public FormTemplate WithFormName(string formName) =>
            new FormTemplate(DocumentTypeId, FormId, formName, OriginalFileExtension, Pages);
    }
}
