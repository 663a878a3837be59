/*
 * Builds the screen for choosing which templates from an import package to bring in. The
 * constructor groups the package's templates under their document types by case-insensitive
 * document type ID. Each group becomes a DocumentTypeViewModel with a display name and overwrite
 * or reuse warnings, and document types left with no templates are dropped. Setting any template's
 * check box raises a change for IsAnyTemplateSelected. Both import commands collect the checked
 * form IDs, ask the package for that subset and pass it to the import service on a background
 * task, then close the window whether the import succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    internal class SelectTemplatesToImportViewModel : ViewModelBase
    {
        private readonly ImportPackage _importPackage;
        private readonly ImportService _importService;
        private readonly TemplateManagerWindowService _windowService;

        private readonly IDialogService _dialogService;
        private readonly IFormTemplatesStorage _templatesStorage;

        public ObservableCollection<DocumentTypeViewModel> DocumentTypes { get; set; }

        /// <summary>
        /// Recomputed on every read by scanning each template of each document type; the view
        /// re-reads it because ObserveChanges raises its change notification whenever a template's
        /// IsChecked is set.
        /// </summary>
        public bool IsAnyTemplateSelected => DocumentTypes.Any(docType => docType.Templates.Any(t => t.IsChecked));

        public ICommand CloseWindowCommand { get; }
        public ICommand ImportWithOrigFilesCommand { get; }
        public ICommand ImportWithoutOrigFilesCommand { get; }

        public SelectTemplatesToImportViewModel(
            ImportPackage importPackage,
            ImportService importService,
            TemplateManagerWindowService windowService,
            TemplateProcessingService processingService,
            IDialogService dialogService,
            IFormTemplatesStorage templatesStorage,
            bool isSignatureFeatureEnabled,
            bool isHandwritingFeatureEnabled)
        {
            // processingService is checked but not stored in a field; it is only handed on to each
            // DocumentTypeViewModel below.
            importPackage.NotNull(nameof(importPackage));
            importService.NotNull(nameof(importService));
            windowService.NotNull(nameof(windowService));
            processingService.NotNull(nameof(processingService));
            dialogService.NotNull(nameof(dialogService));
            templatesStorage.NotNull(nameof(templatesStorage));

            _importPackage = importPackage;
            _importService = importService;
            _windowService = windowService;
            _dialogService = dialogService;
            _templatesStorage = templatesStorage;

            CloseWindowCommand = new RelayCommand(obj => windowService.CloseSelectTemplatesToImportWindow());
            // The two import commands differ only in whether original files are included in the
            // import.
            ImportWithOrigFilesCommand = new RelayCommand(obj => ImportData(includeOriginalFiles: true));
            ImportWithoutOrigFilesCommand = new RelayCommand(obj => ImportData(includeOriginalFiles: false));

            List<DocumentTypeViewModel> documentTypeViewModels = new List<DocumentTypeViewModel>();
            foreach (DocumentTypeToImport docType in importPackage.DocumentTypes)
            {
                string docTypeName = CreateDocTypeName(docType);
                var templatesToImport = importPackage.Templates
                    .Where(t => string.Equals(t.ImportedTemplate.DocumentTypeId, docType.ImportedDocumentType.DocumentTypeId, StringComparison.OrdinalIgnoreCase))
                    .Select(t => new TemplateInfo(t.ImportedTemplate.FormId, 
                        CreateFormName(t), 
                        HasOriginalFiles(t),
                        string.Empty,
                        CreateWarningText(t)))
                    .ToArray();
                // A package document type with no matching templates is left out, so it never
                // appears in the list.
                if (templatesToImport.Any())
                {
                    // Current storage settings are read here so CreateWarningText can compare them
                    // with the settings carried in the package.
                    var originalSettings = _templatesStorage.GetSettings();

                    // Only the ID, display name, templates and warning are filled in; the other
                    // collections and the field list are passed empty.
                    DocumentTypeViewModel docTypeModel = new DocumentTypeViewModel(
                        new DocumentTypeInfo(docType.ImportedDocumentType.DocumentTypeId, docTypeName, templatesToImport,
                            Array.Empty<string>(),
                            Array.Empty<string>(),
                            Array.Empty<string>(),
                            Array.Empty<string>(),
                            ImmutableArray<UiPath.TorvaVio.Data.Taxonomy.Field>.Empty,
                            CreateWarningText(docType, originalSettings, importPackage.Settings)),
                        windowService, processingService, dialogService,
                        isSignatureFeatureEnabled, isHandwritingFeatureEnabled);
                    documentTypeViewModels.Add(docTypeModel);
                }
            }

            DocumentTypes = new ObservableCollection<DocumentTypeViewModel>(documentTypeViewModels);
            // Subscribes only to the templates present now; a template added to a document type
            // later would not update IsAnyTemplateSelected.
            ObserveChanges(DocumentTypes);
        }

        /// <summary>
        /// Builds the warning shown for a document type that matches an existing one. For example,
        /// with one field to create, Total, and one column to create, Qty under table Items, the
        /// added-fields bullet ends with 'Total', 'Items/Qty'.
        /// </summary>
        private string CreateWarningText(DocumentTypeToImport docType, TemplateSettings originalSettings, TemplateSettings importSettings)
        {
            // A null OriginalDocumentType means no existing document type was matched, so there is
            // nothing to warn about.
            if (docType.OriginalDocumentType == null)
            {
                // nothing to warn about
                return string.Empty;
            }

            StringBuilder warning = new StringBuilder();

            // Both lookups use the original document type's ID, not the imported one, and either
            // result may be null when no entry has that ID.
            var originalDocTypeSettings = originalSettings.DocTypeSettings
                .FirstOrDefault(d => string.Equals(d.DocumentTypeId, docType.OriginalDocumentType.DocumentTypeId, StringComparison.OrdinalIgnoreCase));
            var importDocTypeSettings = importSettings.DocTypeSettings
                .FirstOrDefault(d => string.Equals(d.DocumentTypeId, docType.OriginalDocumentType.DocumentTypeId, StringComparison.OrdinalIgnoreCase));
            // Settings are compared as serialized JSON, so they count as equal only when every
            // serialized value matches; a missing entry on one side serializes as null and counts
            // as a difference.
            if (JsonConvert.SerializeObject(originalDocTypeSettings) != JsonConvert.SerializeObject(importDocTypeSettings))
            {
                warning.AppendLine(Properties.TemplateManager.DocumentTypeSettingWillBeOverwritten);
            }
            
            // Union drops duplicate quoted names, so a name listed both as a field and as a column
            // is shown once.
            string[] fieldNames = docType.FieldsToCreateInTaxonomy.Select(f => $"'{f.FieldName}'")
                .Union(docType.ColumnsToCreateInTaxonomy.Select(c => $"'{c.ParentTable.FieldName}/{c.Column.FieldName}'"))
                .ToArray();
            string[] ignoredFieldNames = docType.FieldsThatWillBeIgnored.Select(f => $"'{f.FieldName}'")
                .Union(docType.ColumnsThatWillBeIgnored.Select(c => $"'{c.ParentTable.FieldName}/{c.Column.FieldName}'"))
                .ToArray();
            // With nothing to create or ignore, the reuse message is skipped and only the settings
            // line, if any, is returned.
            if (docType.FieldsToCreateInTaxonomy.Count == 0 &&
                docType.ColumnsToCreateInTaxonomy.Count == 0 &&
                docType.FieldsThatWillBeIgnored.Count == 0 &&
                docType.ColumnsThatWillBeIgnored.Count == 0)
            {
                // AppendLine leaves a trailing line break that is trimmed here; if no line was
                // added, the result is an empty string.
                return warning.ToString().TrimEnd('\r', '\n');
            }

            warning.AppendLine(Properties.TemplateManager.DocumentTypeAlreadyExistsAndWillBeReused);

            if (fieldNames.Any())
            {
                warning.Append("   • ");
                warning.Append(Properties.TemplateManager.DocumentTypeReuseAddedFields);
                warning.Append(string.Join(", ", fieldNames));
                warning.AppendLine(".");
            }

            if (ignoredFieldNames.Any())
            {
                warning.Append("   • ");
                warning.Append(Properties.TemplateManager.DocumentTypeReuseIgnoredFields);
                warning.Append(string.Join(", ", ignoredFieldNames));
                warning.AppendLine(".");
            }

            return warning.ToString().TrimEnd('\r', '\n');
        }

        /// <summary>
        /// A template gets a warning only when it matches an existing template, which the import
        /// will overwrite.
        /// </summary>
        private string CreateWarningText(TemplateToImport template)
        {
            if (template.OriginalTemplate == null)
            {
                // nothing to warn about
                return string.Empty;
            }

            return Properties.TemplateManager.TemplateWillBeOverwritten;
        }

        /// <summary>
        /// Original files count as present only when all three file names are non-empty; one
        /// missing name makes the result false.
        /// </summary>
        private bool HasOriginalFiles(TemplateToImport templateToImport)
        {
            return !string.IsNullOrEmpty(templateToImport.OriginalDocumentFileName) &&
                   !string.IsNullOrEmpty(templateToImport.OriginalDomFileName) &&
                   !string.IsNullOrEmpty(templateToImport.OriginalRawTextFileName);
        }

        /// <summary>
        /// Subscribes this view model to every template's selection event so the bindings that
        /// depend on IsAnyTemplateSelected refresh.
        /// </summary>
        private void ObserveChanges(IReadOnlyList<DocumentTypeViewModel> documentTypes)
        {
            foreach (var docTypeModel in documentTypes)
            {
                foreach (var template in docTypeModel.Templates)
                {
                    template.ItemSelectionChanged += (__, ___) => OnPropertyChanged(nameof(IsAnyTemplateSelected));
                }
            }
        }

        private void ImportData(bool includeOriginalFiles)
        {
            // Runs off the UI thread; every exception is caught inside the task so none is left
            // unobserved.
            Task.Run(async () =>
            {
                try
                {
                    // Only checked templates are imported; if none are checked, an empty array is
                    // passed to SubSet as it is.
                    string[] templateFormIds = DocumentTypes.SelectMany(docType => docType.Templates)
                        .Where(t => t.IsChecked)
                        .Select(t => t.FormId)
                        .ToArray();
                    ImportPackage subsetToImport = _importPackage.SubSet(templateFormIds);
                    // CancellationToken.None means the import cannot be cancelled from this screen
                    // once started.
                    await _importService.Import(subsetToImport, includeOriginalFiles, CancellationToken.None);
                }
                catch (PathTooLongException e)
                {
                    Trace.TraceError(e.ToString());
                    // The message is formatted with the storage location of original files, where
                    // the long path would be created.
                    _dialogService.ShowMessage(
                        string.Format(Properties.TemplateManager.PathTooLongError, _templatesStorage.OriginalFilesStorageLocation),
                             null);
                }
                catch (Exception e)
                {
                    Trace.TraceError($"There was an error exporting the templates: {e}");
                    _dialogService.ShowMessage(
                        Properties.TemplateManager.ErrorExportingTemplates,
                        null);
                }
                finally
                {
                    // Runs after success and after any error message, so the window always closes
                    // once the import attempt ends.
                    _windowService.CloseSelectTemplatesToImportWindow();
                }
            });
        }

        /// <summary>
        /// For an existing document type found as Invoice2 in the package and named Invoice
        /// locally, the result is Invoice followed by the FoundInImportAs text formatted with
        /// Invoice2 in parentheses. Any operation other than CreateNew reads
        /// OriginalDocumentType.Name.
        /// </summary>
        private static string CreateDocTypeName(DocumentTypeToImport docType)
        {
            if (docType.Operation == DocTypeImportOperation.CreateNew)
            {
                return docType.ImportedDocumentType.Name + " (" + Properties.TemplateManager.DoctypeWillBeCreated + ")";
            }

            return docType.OriginalDocumentType.Name + " (" + 
                string.Format(Properties.TemplateManager.FoundInImportAs, docType.ImportedDocumentType.Name) + ")";
        }

        /// <summary>
        /// Follows the same naming scheme as CreateDocTypeName but for templates; any operation
        /// other than CreateNew reads OriginalTemplate.FormName.
        /// </summary>
        private string CreateFormName(TemplateToImport templateToImport)
        {
            if (templateToImport.Operation == TemplateImportOperation.CreateNew)
            {
                return templateToImport.ImportedTemplate.FormName + " (" + Properties.TemplateManager.TemplateWillBeCreated + ")";
            }

            return templateToImport.OriginalTemplate.FormName + " (" +
                string.Format(Properties.TemplateManager.FoundInImportAs, templateToImport.ImportedTemplate.FormName) + ")";
        }
    }
}
