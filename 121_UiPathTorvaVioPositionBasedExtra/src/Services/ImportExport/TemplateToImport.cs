using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    /// <summary>
    /// Pairs an imported template with the stored template it replaces, if any. Only an Overwrite
    /// operation has an original template.
    /// </summary>
    class TemplateToImport
    {
        /// <summary>
        /// The file name of the original document, from which the <see cref="OriginalTemplate"/>
        /// was built.
        /// This is needed only if <see cref="ImportSettings.IncludeSupportFiles"/> is true.
        /// </summary>
        public string OriginalDocumentFileName { get; }

        /// <summary>
        /// The file name of the DOM created from the original document, from which the
        /// <see cref="OriginalTemplate"/> was built.
        /// This is needed only if <see cref="ImportSettings.IncludeSupportFiles"/> is true
        /// and <see cref="OriginalDocumentFileName"/> is not null.
        /// </summary>
        public string OriginalDomFileName { get; }

        /// <summary>
        /// The file name of the PDF raw text of the original document, from which the
        /// <see cref="OriginalTemplate"/> was built.
        /// This is needed only if <see cref="ImportSettings.IncludeSupportFiles"/> is true
        /// and <see cref="OriginalDocumentFileName"/> is not null.
        /// </summary>
        public string OriginalRawTextFileName { get; }

        public FormTemplate OriginalTemplate { get; }

        public FormTemplate ImportedTemplate { get; }

        public TemplateImportOperation Operation { get; }

        /// <summary>
        /// CreateNew requires a null original template, and every other operation requires a
        /// non-null one. The imported template is required in all cases.
        /// </summary>
        public TemplateToImport(FormTemplate originalTemplate, FormTemplate importedTemplate,
            TemplateImportOperation operation)
        {
            if (operation == TemplateImportOperation.CreateNew)
                Check.Condition(originalTemplate == null, "expecting originalTemplate == null for a CreateNew operation");
            else
                Check.NotNull(originalTemplate, nameof(originalTemplate));

            Check.NotNull(importedTemplate, nameof(importedTemplate));

            OriginalTemplate = originalTemplate;
            ImportedTemplate = importedTemplate;
            Operation = operation;
        }

        /// <summary>
        /// The file names are stored as given, and any of them may be null. When this constructor
        /// is used, the template rule is checked twice, once by the chained constructor and again
        /// here.
        /// </summary>
        public TemplateToImport(string originalDocumentFileName, string originalDomFileName,
            string originalRawTextFileName, FormTemplate originalTemplate,
            FormTemplate newTemplate, TemplateImportOperation operation)
            : this(originalTemplate, newTemplate, operation)
        {
            // This repeats the checks already made by the chained constructor, so changing the
            // rule means editing both places.
            if (operation == TemplateImportOperation.CreateNew)
                Check.Condition(originalTemplate == null, "expecting originalTemplate == null for a CreateNew operation");
            else
                Check.NotNull(originalTemplate, nameof(originalTemplate));

            Check.NotNull(newTemplate, nameof(newTemplate));

            OriginalDocumentFileName = originalDocumentFileName;
            OriginalDomFileName = originalDomFileName;
            OriginalRawTextFileName = originalRawTextFileName;
        }
    }
}
