/*
 * Describes the outcome of reading an import archive: either an invalid package carrying only an
 * error message, or a valid one listing the document types, templates and settings to import.
 * Instances come only from the Invalid and Valid factories or from SubSet. The private constructor
 * requires that a valid package has no error text and that every template and settings entry
 * refers to one of its document types. SubSet narrows a valid package to chosen templates and
 * keeps the zip path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    internal class ImportPackage
    {
        public bool IsValid { get; }
        public string ErrorMessage { get; }
        public IReadOnlyList<DocumentTypeToImport> DocumentTypes { get; }
        public IReadOnlyList<TemplateToImport> Templates { get; }

        public TemplateSettings Settings { get; }

        public string ZipFile { get; }

        private ImportPackage(string zipFile, bool isValid, string errorMessage,
            IReadOnlyList<DocumentTypeToImport> documentTypes, IReadOnlyList<TemplateToImport> templates,
            TemplateSettings settings)
        {
            Check.NotEmpty(zipFile, nameof(zipFile));
            // Because && binds tighter than ||, this requires exactly one of two cases: invalid
            // with a non-empty message, or valid with a null or empty message. Calling Invalid
            // with an empty localizedError therefore fails here.
            Check.Condition(!isValid && !string.IsNullOrEmpty(errorMessage) || isValid && string.IsNullOrEmpty(errorMessage),
                "Either the package is valid and there is no error message, or if the package is invalid an error message should be specified");

            if (isValid)
            {
                CheckReferencesIntegrity(documentTypes, templates, settings);
            }

            ZipFile = zipFile;
            IsValid = isValid;
            ErrorMessage = errorMessage;
            DocumentTypes = documentTypes;
            Templates = templates;
            Settings = settings;
        }

        /// <summary>
        /// Document type ids are compared case-insensitively, and the first unmatched template or
        /// setting throws ArgumentException; document types that nothing references are allowed.
        /// </summary>
        private void CheckReferencesIntegrity(IReadOnlyList<DocumentTypeToImport> documentTypes,
            IReadOnlyList<TemplateToImport> templates, TemplateSettings settings)
        {
            foreach (var template in templates)
            {
                if (!documentTypes.Any(d =>
                    string.Equals(d.ImportedDocumentType.DocumentTypeId, template.ImportedTemplate.DocumentTypeId,
                        StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ArgumentException(
                        $"DocumentType references are not valid for the templates. Missing {template.ImportedTemplate.DocumentTypeId}");
                }
            }

            foreach (var setting in settings.DocTypeSettings)
            {
                if (!documentTypes.Any(d =>
                    string.Equals(d.ImportedDocumentType.DocumentTypeId, setting.DocumentTypeId,
                        StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ArgumentException(
                        $"DocumentType references are not valid for the settings. Missing {setting.DocumentTypeId}");
                }
            }
        }

        public ImportPackage SubSet(string[] formIds)
        {
            Check.NotEmpty(formIds, nameof(formIds));
            Check.Condition(IsValid, "Cannot create a subset of an invalid package");

            List<DocumentTypeToImport> docTypes = new List<DocumentTypeToImport>();
            List<TemplateToImport> templates = new List<TemplateToImport>();
            foreach (var formId in formIds)
            {
                // Single throws when a form id matches no template or more than one, and a form id
                // repeated in formIds adds the same template twice.
                var template = Templates.Single(t => string.Equals(t.ImportedTemplate.FormId, formId, StringComparison.OrdinalIgnoreCase));
                templates.Add(template);
                // Each document type is added once, however many requested templates use it, so
                // every kept template's type is present for the integrity check.
                if (!docTypes.Any(d => string.Equals(d.ImportedDocumentType.DocumentTypeId,
                    template.ImportedTemplate.DocumentTypeId, StringComparison.OrdinalIgnoreCase)))
                {
                    var docType = DocumentTypes.Single(d => string.Equals(d.ImportedDocumentType.DocumentTypeId,
                        template.ImportedTemplate.DocumentTypeId, StringComparison.OrdinalIgnoreCase));
                    docTypes.Add(docType);
                }
            }

            // Settings are passed through Subset with only the kept document type ids, and the
            // constructor's integrity check then verifies them against those types.
            var settings = Settings.Subset(docTypes.Select(d => d.ImportedDocumentType.DocumentTypeId));

            return new ImportPackage(ZipFile, IsValid, ErrorMessage, docTypes, templates, settings);
        }

        public static ImportPackage Invalid(string zipFile, string localizedError)
        {
            Check.NotEmpty(zipFile, nameof(zipFile));
            // Invalid packages carry empty lists and empty settings, so callers can read the
            // collections without null checks.
            return new ImportPackage(zipFile, false, localizedError, Array.Empty<DocumentTypeToImport>(),
                Array.Empty<TemplateToImport>(), TemplateSettings.Empty);
        }

        public static ImportPackage Valid(string zipFile, IReadOnlyList<DocumentTypeToImport> documentTypes,
            IReadOnlyList<TemplateToImport> templates, TemplateSettings settings)
        {
            Check.NotEmpty(zipFile, nameof(zipFile));
            // A valid package must hold at least one document type and one template; string.Empty
            // as the error message satisfies the constructor's validity rule.
            Check.NotEmpty(documentTypes, nameof(documentTypes));
            Check.NotEmpty(templates, nameof(templates));
            Check.NotNull(settings, nameof(settings));

            return new ImportPackage(zipFile, true, string.Empty, documentTypes, templates, settings);
        }
    }
}
