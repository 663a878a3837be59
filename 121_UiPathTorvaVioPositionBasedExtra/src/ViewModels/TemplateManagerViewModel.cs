/*
 * Backs the template manager window, which lists templates grouped by document type and offers
 * add, delete, import and export. The async Create method loads the templates, wraps each in a
 * DocumentTypeViewModel and only then runs the private constructor. The constructor wires the
 * commands and subscribes to the document types, their template collections and each template's
 * selection event. Those subscriptions keep three bound flags current and pass field-setting and
 * boolean-synonym edits to the processing service. Export and import run on the thread pool, and
 * import rebuilds the list on the thread that started it.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.Controls.MultiSelectDropdown;
using UiPath.TorvaVio.WPF.ViewModels;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    // Inside this namespace "TemplateManager" names the program's namespace; the texts are its resource class.
    using TemplateManager = Properties.TemplateManager;

    /// <summary>
    /// The only way to build an instance is through Create, because the constructor needs the
    /// document type list that Create loads asynchronously.
    /// </summary>
    internal class TemplateManagerViewModel : ViewModelBase
    {
        /// <summary>
        /// These services are handed on to the view models of the child windows this class opens,
        /// so each window works against the same storage and processing objects.
        /// </summary>
        readonly TemplateInfoProvider _templateInfoProvider;
        readonly TemplateManagerWindowService _windowService;
        readonly TemplateProcessingService _processingService;
        readonly IDialogService _dialogService;
        readonly ImportService _importService;
        readonly ExportService _exportService;
        readonly IFormTemplatesStorage _templatesStorage;

        /// <summary>
        /// The two feature flags are passed to every DocumentTypeViewModel and to the import view
        /// model, and they decide what SaveFieldSettings writes.
        /// </summary>
        readonly bool _isSignatureFeatureEnabled;
        readonly bool _isHandwritingFeatureEnabled;

        private ObservableCollection<DocumentTypeViewModel> _documentTypes;
        public ObservableCollection<DocumentTypeViewModel> DocumentTypes
        {
            get => _documentTypes;
            // Assigning a new collection raises change notifications for the three derived flags,
            // since each one is computed from DocumentTypes.
            set
            {
                _documentTypes = value;
                OnPropertyChanged(nameof(HasAtLeastOneTemplate));
                OnPropertyChanged(nameof(IsAnyTemplateSelected));
                OnPropertyChanged(nameof(CanAddTemplate));
            }
        }
        /// <summary>
        /// This is true as soon as one document type exists, even if that type has no templates
        /// yet.
        /// </summary>
        public bool CanAddTemplate => DocumentTypes.Any();
        public bool HasAtLeastOneTemplate => DocumentTypes.Any(docType => docType.HasTemplate);
        /// <summary>
        /// This scans every template of every type on each read, so it is only as current as the
        /// notifications raised by the ObserveChanges handlers.
        /// </summary>
        public bool IsAnyTemplateSelected => DocumentTypes.Any(docType => docType.Templates.Any(t => t.IsChecked));

        public ICommand AddTemplateCommand { get; }
        public ICommand CloseWindowCommand { get; }
        public ICommand ExportWithOrigFilesCommand { get; }
        public ICommand ExportWithoutOrigFilesCommand { get; }
        public ICommand BulkDeleteCommand { get; }
        public ICommand ImportCommand { get; }

        private TemplateManagerViewModel(
            IReadOnlyList<DocumentTypeViewModel> documentTypes,
            TemplateInfoProvider templateInfoProvider,
            TemplateManagerWindowService windowService,
            TemplateProcessingService processingService,
            IDialogService dialogService,
            ImportService importService,
            ExportService exportService,
            IFormTemplatesStorage templatesStorage,
            bool isSignatureFeatureEnabled,
            bool isHandwritingFeatureEnabled)
        {
            Check.NotNull(documentTypes, nameof(documentTypes));
            Check.NotNull(templateInfoProvider, nameof(templateInfoProvider));
            Check.NotNull(windowService, nameof(windowService));
            Check.NotNull(processingService, nameof(processingService));
            Check.NotNull(importService, nameof(importService));
            Check.NotNull(templatesStorage, nameof(templatesStorage));

            _templateInfoProvider = templateInfoProvider;
            _windowService = windowService;
            _processingService = processingService;
            _dialogService = dialogService;
            _importService = importService;
            _exportService = exportService;
            _templatesStorage = templatesStorage;
            _isSignatureFeatureEnabled = isSignatureFeatureEnabled;
            _isHandwritingFeatureEnabled = isHandwritingFeatureEnabled;

            // Each command ignores its parameter. The two export commands differ only in whether
            // the original files are added to the archive.
            AddTemplateCommand = new RelayCommand(_ => ExecuteAddCommand());
            CloseWindowCommand = new RelayCommand(_ => _windowService.CloseTemplateManager());
            ExportWithoutOrigFilesCommand = new RelayCommand(_ => ExportData(false));
            ExportWithOrigFilesCommand = new RelayCommand(_ => ExportData(true));
            BulkDeleteCommand = new RelayCommand(_ => ExecuteBulkDeleteCommand());
            ImportCommand = new RelayCommand(_ => ExecuteImportCommand());

            // ObserveChanges subscribes to this particular collection instance, so it has to run
            // after the assignment.
            DocumentTypes = new ObservableCollection<DocumentTypeViewModel>(documentTypes);
            ObserveChanges(DocumentTypes);
        }

        public static async Task<TemplateManagerViewModel> Create(
            TemplateInfoProvider templateInfoProvider,
            TemplateManagerWindowService windowService,
            TemplateProcessingService processingService,
            IDialogService dialogService,
            ImportService importService,
            ExportService exportService,
            IFormTemplatesStorage templatesStorage,
            bool isSignatureFeatureEnabled,
            bool isHandwritingFeatureEnabled)
        {
            Check.NotNull(templateInfoProvider, nameof(templateInfoProvider));
            Check.NotNull(windowService, nameof(windowService));
            Check.NotNull(processingService, nameof(processingService));
            Check.NotNull(importService, nameof(importService));

            // The await has no ConfigureAwait, so the constructor runs back on the caller's
            // context if it has one. The continuation inside CreateDocumentTypeViewModels may run
            // on a pool thread.
            var documentTypeViewModels = await CreateDocumentTypeViewModels(templateInfoProvider, windowService, processingService, dialogService, isSignatureFeatureEnabled, isHandwritingFeatureEnabled);
            return new TemplateManagerViewModel(
                documentTypeViewModels,
                templateInfoProvider,
                windowService,
                processingService,
                dialogService,
                importService,
                exportService,
                templatesStorage,
                isSignatureFeatureEnabled,
                isHandwritingFeatureEnabled);
        }

        /// <summary>
        /// This is shared by Create and by the import refresh. It builds a fresh set of view models
        /// from the provider's current templates and does not reuse the existing ones.
        /// </summary>
        private static async Task<List<DocumentTypeViewModel>> CreateDocumentTypeViewModels(
            TemplateInfoProvider templateInfoProvider,
            TemplateManagerWindowService windowService,
            TemplateProcessingService processingService,
            IDialogService dialogService,
            bool isSignatureFeatureEnabled,
            bool isHandwritingFeatureEnabled)
        {
            return (await templateInfoProvider.GetTemplates().ConfigureAwait(false))
                .Select(t => new DocumentTypeViewModel(t, windowService, processingService, dialogService, isSignatureFeatureEnabled, isHandwritingFeatureEnabled))
                .ToList();
        }

        private void ExecuteAddCommand()
        {
            // The same DocumentTypes collection is passed to the add window, and the view model is
            // disposed as soon as ShowAddTemplateWindow returns.
            using (var vm = new AddTemplateViewModel(DocumentTypes, _windowService, _dialogService, _processingService, _templatesStorage))
            {
                _windowService.ShowAddTemplateWindow(vm);
            }
        }

        private void ExecuteBulkDeleteCommand()
        {
            // The checked templates are copied into an array before the dialog appears. The count
            // in the question and the set deleted by the callback therefore match, even if the
            // selection changes meanwhile. For example, two checked templates under one type and
            // one under another give "3" and three DeleteTemplate calls.
            var templatesToDelete = DocumentTypes
                .SelectMany(d => d.Templates)
                .Where(t => t.IsChecked)
                .ToArray();

            _dialogService.ShowYesNo(
                TemplateManager.TemplateManagerWindowTitle,
                string.Format(TemplateManager.AreYouSureYouWantToDeleteXTemplates, templatesToDelete.Length),
                 () =>
                 {
                     foreach (var t in templatesToDelete)
                     {
                         t.DeleteTemplate();
                     }
                 });
        }

        private void ExportData(bool includeOriginalFiles)
        {
            // The ids are gathered before the save dialog opens. If nothing is checked, the array
            // is empty and Export is still called with it.
            var ids = DocumentTypes
                    .SelectMany(d => d.Templates)
                    .Where(t => t.IsChecked)
                    .Select(t => t.FormId)
                    .ToArray();

            // The filter string uses the standard "description|pattern" form, so only .zip
            // archives are offered.
            var fileName = _windowService.ShowSaveFileDialog(TemplateManager.TemplateArchiveFileType + "|*.zip", TemplateManager.ExportTemplateTile);
            if (string.IsNullOrEmpty(fileName))
            {
                // user cancelled the operation
                return;
            }

            // The export runs on the thread pool and is not awaited, so the command returns at
            // once. Success and failure are both reported through the dialog service from that
            // background task.
            Task.Run(async () =>
            {
                try
                {
                    await _exportService.Export(ids, fileName, includeOriginalFiles, System.Threading.CancellationToken.None);
                    // The count in the message is the number of ids requested, taken from the
                    // snapshot above.
                    _dialogService.ShowMessage(string.Format(TemplateManager.TemplatesExportedMessage, ids.Length));
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"There was an error exporting the templates: {ex}");
                    _dialogService.ShowMessage(TemplateManager.ErrorExportingTemplates);
                }
            });
        }

        private void ExecuteImportCommand()
        {
            // The scheduler has to be captured here, on the calling thread, because code inside
            // Task.Run has no UI synchronization context. FromCurrentSynchronizationContext throws
            // if the caller has none, so this command needs a thread that has one.
            var context = TaskScheduler.FromCurrentSynchronizationContext();
            var fileName = _windowService.OpenSaveFileDialog(TemplateManager.TemplateArchiveFileType + "|*.zip", TemplateManager.SelectTemplateArchiveToImport);
            if (string.IsNullOrEmpty(fileName))
            {
                // user cancelled the operation
                return;
            }

            // Task.Run unwraps the async lambda, so the continuation receives the refreshed list
            // directly as its Result.
            Task.Run(async () =>
            {
                try
                {
                    // PrepareToImport reads the archive and reports problems through IsValid and
                    // ErrorMessage rather than by throwing. Exceptions are handled by the catch
                    // blocks below.
                    var importPackage = await _importService.PrepareToImport(fileName, System.Threading.CancellationToken.None);
                    var selectTemplatesToImportViewModel = new SelectTemplatesToImportViewModel(
                        importPackage,
                        _importService,
                        _windowService,
                        _processingService,
                        _dialogService,
                        _templatesStorage,
                        _isSignatureFeatureEnabled,
                        _isHandwritingFeatureEnabled);

                    if(importPackage.IsValid)
                    {
                        _windowService.ShowSelectTemplatesToImportWindow(selectTemplatesToImportViewModel);
                    }
                    else
                    {
                        _dialogService.ShowMessage(importPackage.ErrorMessage);
                    }
                }
                catch(PathTooLongException ex)
                {
                    Trace.TraceError(ex.ToString());
                    _dialogService.ShowMessage(string.Format(TemplateManager.PathTooLongError, _templatesStorage.OriginalFilesStorageLocation));
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"There was an error exporting the templates: {ex}");
                    _dialogService.ShowMessage(TemplateManager.ErrorExportingTemplates);
                }

                // This runs after the try and its catch blocks, so the list is reloaded from
                // storage whether the import succeeded, failed validation or threw.
                return await CreateDocumentTypeViewModels(_templateInfoProvider, _windowService, _processingService, _dialogService, _isSignatureFeatureEnabled, _isHandwritingFeatureEnabled);
            }).ContinueWith((newList) =>
            {
                // The continuation runs on the captured scheduler. The collection is emptied and
                // refilled in place, and each Add raises CollectionChanged, which hooks up the new
                // document types.
                DocumentTypes.RemoveAll();
                newList.Result.ForEach(d => DocumentTypes.Add(d));
            }, context);
        }

        private void ObserveChanges(ObservableCollection<DocumentTypeViewModel> documentTypes)
        {
            documentTypes.CollectionChanged += (_, args) =>
            {
                // Added document types get their save handlers and template listeners attached.
                // Removed or replaced ones are handled through OldItems.
                if (args.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (DocumentTypeViewModel newDocType in args.NewItems)
                    {
                        ObserveChanges(newDocType, attachEvents: true);
                    }
                }
                else if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (DocumentTypeViewModel oldDocType in args.OldItems)
                    {
                        ObserveChanges(oldDocType, attachEvents: false);
                    }
                }

                // Any change to the set of document types can change all three flags.
                OnPropertyChanged(nameof(HasAtLeastOneTemplate));
                OnPropertyChanged(nameof(IsAnyTemplateSelected));
                OnPropertyChanged(nameof(CanAddTemplate));
            };

            // Document types already in the collection raise no Add event, so they are hooked up
            // here directly.
            foreach (var docType in documentTypes)
            {
                ObserveChanges(docType, attachEvents: true);
            }
        }

        private void ObserveChanges(DocumentTypeViewModel docTypeViewModel, bool attachEvents)
        {
            // An added template is subscribed to so that checking it later updates
            // IsAnyTemplateSelected. Any other change to the collection raises that flag at once,
            // since removing a checked template can clear it.
            docTypeViewModel.Templates.CollectionChanged += (_, args) =>
            {
                if (args.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (TemplateViewModel newTemplate in args.NewItems)
                    {
                        newTemplate.ItemSelectionChanged += (__, ___) => OnPropertyChanged(nameof(IsAnyTemplateSelected));
                    }
                }
                else
                {
                    OnPropertyChanged(nameof(IsAnyTemplateSelected));
                }
                OnPropertyChanged(nameof(HasAtLeastOneTemplate));
            };

            // Templates already present are subscribed here because their Add events happened
            // before this handler existed.
            foreach (var template in docTypeViewModel.Templates)
            {
                template.ItemSelectionChanged += (_, __) => OnPropertyChanged(nameof(IsAnyTemplateSelected));
            }

            if (attachEvents)
            {
                // The handlers are method groups bound to this instance, so the matching -= below
                // removes the same delegates.
                docTypeViewModel.FieldSettingsChanged += SaveFieldSettings;
                docTypeViewModel.BooleanSynonymsChanged += SaveBooleanSynonyms;
            }
            else
            {
                docTypeViewModel.FieldSettingsChanged -= SaveFieldSettings;
                docTypeViewModel.BooleanSynonymsChanged -= SaveBooleanSynonyms;
            }
        }

        /// <summary>
        /// This forwards the event's arguments unchanged, so the value and its synonyms are stored
        /// under the document type that raised the event.
        /// </summary>
        private void SaveBooleanSynonyms(string documentTypeId, bool value, string[] synonyms)
        {
            _processingService.SaveBooleanSynonyms(documentTypeId, value, synonyms);
        }

        private void SaveFieldSettings()
        {
            // Nothing is saved unless at least one of the signature and handwriting features is
            // on.
            if (!_isSignatureFeatureEnabled && !_isHandwritingFeatureEnabled)
            {
                Trace.TraceError("Operation not supported: SaveSignatureFields");
                return;
            }

            // The handwriting array starts empty. When the handwriting feature is off, it is never
            // reassigned, so an empty list is saved for every document type. Signature fields are
            // saved only when the signature feature is on.
            var handwritingFieldIds = Array.Empty<string>();
            // Every document type is saved on each change, not just the one that raised
            // FieldSettingsChanged. Each document type's ids are turned into field records and
            // saved separately under that type's id.
            foreach (var documentType in DocumentTypes)
            {
                // Only fields whose IsChecked equals true are saved. For example, checked field A
                // and unchecked field B give SaveSignatureFields(typeId, [FieldId = A]).
                if (_isSignatureFeatureEnabled)
                {
                    var signatureFieldIds = documentType.SignatureFields
                    .Where(f => f.IsChecked == true)
                    .Select(f => f.Id)
                    .ToArray();
                    _processingService.SaveSignatureFields(documentType.DocumentTypeId, signatureFieldIds.Select(f => new SignatureField { FieldId = f }).ToArray());
                }

                if (_isHandwritingFeatureEnabled)
                {
                    // The array is replaced for each type while the feature is on, so every type
                    // saves its own checked handwriting fields rather than those of the previous
                    // type.
                    handwritingFieldIds = documentType.HandwritingFields
                    .Where(f => f.IsChecked == true)
                    .Select(f => f.Id)
                    .ToArray();
                }

                _processingService.SaveHandwritingFields(documentType.DocumentTypeId, handwritingFieldIds.Select(f => new HandwritingField { FieldId = f }).ToArray());
            }
        }
    }
}
