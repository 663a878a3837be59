/*
 * Drives the dialog for adding a template. The user picks a sample file, an OCR engine, a document
 * type and a name that is unique within that type. Configuring is available only while all of
 * these are valid and the engine's own scrape control reports no errors. Changing the engine moves
 * an ErrorsChanged subscription from the old engine's scrape control to the new one, so
 * availability is recomputed whenever the current control's errors change. Configuring runs the
 * processing service on a worker thread. Back on the UI thread it then adds the new template to
 * the selected document type and closes the window if the run succeeded, while cancelling signals
 * the shared token source and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using UiPath.OCR.Contracts.Scrape;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.ViewModels;
using TemplateManagerProperties = UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties.TemplateManager;


namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    internal class AddTemplateViewModel : ViewModelBase, IDisposable
    {
        private readonly TemplateManagerWindowService _windowService;
        private readonly IDialogService _dialogService;
        private readonly TemplateProcessingService _processingService;
        /// <summary>
        /// One source serves the dialog's whole life: its token goes to each
        /// ProcessNewTemplateAsync call, ExecuteCancelCommand signals it, and Dispose releases it.
        /// </summary>
        private readonly CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();

        private bool _isDigitizing;
        private bool _isConfiguringTemplate;

        /// <summary>
        /// Set while a configure run is in progress; a true value makes IsConfigureAvailable false,
        /// so its change notification is raised as well.
        /// </summary>
        private bool IsConfiguringTemplate
        {
            get => _isConfiguringTemplate;
            set
            {
                _isConfiguringTemplate = value;
                OnPropertyChanged(nameof(IsConfiguringTemplate));
                OnPropertyChanged(nameof(IsConfigureAvailable));
            }
        }

        private bool _isFileSelected;
        private string _filePath;
        private string _fileName;
        private string _selectedEngine;
        private DocumentTypeViewModel _selectedDocumentType;

        public ObservableCollection<EngineViewModel> AvailableEngines { get; }
        public IReadOnlyList<DocumentTypeViewModel> DocumentTypes { get; }

        private string _templateName;
        private readonly IFormTemplatesStorage _templatesStorage;

        public string SelectedEngine
        {
            get => _selectedEngine;
            set
            {
                // Unsubscribe from the outgoing engine's scrape control before replacing the name,
                // and subscribe to the incoming one afterwards, so only the current engine's error
                // changes refresh IsConfigureAvailable; a null name makes either call a no-op.
                ToggleSubscribeToErrorsChangedEvent(false);
                _selectedEngine = value;
                ToggleSubscribeToErrorsChangedEvent(true);
                OnPropertyChanged(nameof(SelectedEngine));
                OnPropertyChanged(nameof(IsConfigureAvailable));
                OnPropertyChanged(nameof(HasEngineSelected));
            }
        }

        public string TemplateName
        {
            get => _templateName;
            set
            {
                _templateName = value;
                OnPropertyChanged(nameof(TemplateName));
                // Revalidated on every change, so a whitespace-only or duplicate name is flagged
                // as soon as it is typed.
                ValidateTemplateName(_templateName);
                OnPropertyChanged(nameof(IsConfigureAvailable));
            }
        }

        public DocumentTypeViewModel SelectedDocumentType
        {
            get => _selectedDocumentType;
            set
            {
                _selectedDocumentType = value;
                // Uniqueness depends on which document type's templates are compared, so the
                // current name is rechecked here; a name that is free in one type may already
                // exist in another.
                ValidateTemplateName(_templateName);
                OnPropertyChanged(nameof(IsConfigureAvailable));
            }
        }

        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        public bool IsDigitizing
        {
            get => _isDigitizing;
            private set
            {
                _isDigitizing = value;
                OnPropertyChanged(nameof(IsDigitizing));
            }
        }

        public bool IsFileSelected
        {
            get => _isFileSelected;
            private set
            {
                _isFileSelected = value;
                OnPropertyChanged(nameof(IsFileSelected));
                OnPropertyChanged(nameof(IsConfigureAvailable));
            }
        }

        /// <summary>
        /// Derived from the field; only the SelectedEngine setter raises its change notification.
        /// </summary>
        public bool HasEngineSelected => _selectedEngine != null;

        /// <summary>
        /// Whether or not we should perform OCR post document const layout detection
        /// </summary>
        public bool ForceApplyOCR { get; set; } = false;

        /// <summary>
        /// Recomputed on each read; the setters of the inputs it reads and the scrape control's
        /// ErrorsChanged handler raise its change notification.
        /// </summary>
        public bool IsConfigureAvailable =>
            !IsConfiguringTemplate
            && IsFileSelected
            && !HasErrors
            && SelectedDocumentType != null
            && !string.IsNullOrEmpty(TemplateName)
            && !ScrapeControlHasErrors(SelectedEngine);

        public ICommand ConfigureCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand BrowseCommand { get; }


        public AddTemplateViewModel(IReadOnlyList<DocumentTypeViewModel> documentTypes,
            TemplateManagerWindowService windowService, IDialogService dialogService,
            TemplateProcessingService processingService, IFormTemplatesStorage templatesStorage)
        {
            Check.NotEmpty(documentTypes, nameof(documentTypes));
            Check.NotNull(windowService, nameof(windowService));
            Check.NotNull(dialogService, nameof(dialogService));
            Check.NotNull(processingService, nameof(processingService));
            Check.NotNull(templatesStorage, nameof(templatesStorage));

            ConfigureCommand = new RelayCommand(_ => ExecuteConfigureCommand());
            CancelCommand = new RelayCommand(_ => ExecuteCancelCommand());
            BrowseCommand = new RelayCommand(_ => ExecuteBrowseCommand());
            _windowService = windowService;
            _dialogService = dialogService;
            _processingService = processingService;
            _templatesStorage = templatesStorage;

            // Don't display full path to sample document before user selects it (it may contain a username):
            _fileName = TemplateManagerProperties.FilePathPlaceholder;

            var engines = processingService.GetAvailableEnginesForDigitization();
            AvailableEngines = new ObservableCollection<EngineViewModel>(engines);

            // Assigned through the property, after _processingService is set, so the default
            // engine's scrape control gets its ErrorsChanged subscription; running this before the
            // field assignments would dereference a null service in
            // ToggleSubscribeToErrorsChangedEvent.
            SelectedEngine = processingService.DefaultEngine;

            DocumentTypes = documentTypes;
        }
        private void OcrEngine_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsConfigureAvailable));
        }

        private void ToggleSubscribeToErrorsChangedEvent(bool subscribe)
        {
            if (_selectedEngine == null)
            {
                return;
            }

            // The engine is looked up by name on each call, and engines without a scrape control
            // are skipped.
            ScrapeControlBase engineConfiguratorControl = _processingService.GetEngineByName(_selectedEngine).GetScrapeControl();
            if (engineConfiguratorControl != null)
            {
                if (subscribe)
                {
                    engineConfiguratorControl.ErrorsChanged += OcrEngine_ErrorsChanged;
                }
                else
                {
                    engineConfiguratorControl.ErrorsChanged -= OcrEngine_ErrorsChanged;
                }
            }
        }
        /// <summary>
        /// An engine whose scrape control is null counts as having no errors.
        /// </summary>
        private bool ScrapeControlHasErrors(string engine)
        {
            ScrapeControlBase engineConfiguratorControl = _processingService.GetEngineByName(engine).GetScrapeControl();
            return engineConfiguratorControl != null && engineConfiguratorControl.HasErrors;
        }

        private void ExecuteConfigureCommand()
        {
            // Both flags are raised before the worker starts; IsConfiguringTemplate keeps
            // configuring unavailable until the continuation resets it.
            IsDigitizing = true;
            IsConfiguringTemplate = true;

            // Captured here on the UI thread so the continuation below runs there, where the bound
            // Templates collection is changed and the window is closed.
            var mainThreadTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // A short id made of the first eight hex digits of a new GUID, e.g. "3f2a9c1e" from
            // "3f2a9c1e-77b0-4d2e-9a61-0c5e8d4b2f10"; the same id is passed to processing and
            // stored in the TemplateInfo added on success.
            var formId = Guid.NewGuid().ToString().Substring(0, 8);

            Task.Run(async () =>
            {
                try
                {
                    // The last argument lets the service clear IsDigitizing itself; the finally
                    // block clears it again whatever the outcome.
                    return await _processingService.ProcessNewTemplateAsync(FilePath, SelectedEngine, ForceApplyOCR,
                        SelectedDocumentType.DocumentTypeId, formId, TemplateName,
                        _windowService.GetAddTemplateWindowHandle(), _cancelTokenSource.Token, () => IsDigitizing = false);

                }
                catch (PathTooLongException pe)
                {
                    // A path that is too long is reported with the storage location for original
                    // files in the message, and the run counts as failed.
                    Trace.TraceError(pe.ToString());
                    _dialogService.ShowMessage(
                        string.Format(TemplateManagerProperties.PathTooLongError,
                            _templatesStorage.OriginalFilesStorageLocation), owner: null);
                    return false;
                }
                catch (Exception e)
                {
                    // Any other exception, including one raised by cancellation, is logged with
                    // the file and engine and turned into a false result, so the continuation
                    // reads false rather than an exception.
                    Trace.TraceError($"Error while processing a new template for {FilePath} with {SelectedEngine}: {e}");
                    _dialogService.ShowMessage(TemplateManagerProperties.ErrorProcessingTemplate, owner: null);
                    return false;
                }
                finally
                {
                    IsDigitizing = false;
                }
            }).ContinueWith(isSuccessful =>
            {
                // Only a successful run adds the template and closes the window; on failure the
                // dialog stays open with its inputs kept.
                if (isSuccessful.Result)
                {
                    _selectedDocumentType.Templates.Add(new TemplateViewModel(
                        new TemplateInfo(formId, TemplateName, true, string.Empty, string.Empty),
                        _selectedDocumentType, _processingService, _dialogService, _windowService));
                    _windowService.CloseAddTemplateWindow();
                }

                // Reset in both cases so IsConfigureAvailable can become true again.
                IsConfiguringTemplate = false;

                return Task.CompletedTask;
            }, mainThreadTaskScheduler);
        }

        private void ExecuteBrowseCommand()
        {
            var openFileDialog = new OpenFileDialog();
            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool; only true, a confirmed choice, updates the
            // selection, so a cancelled dialog keeps the previous file.
            if (result == true)
            {
                FilePath = openFileDialog.FileName;
                // Only the name, e.g. "sample.pdf" from a full path, is kept for display; the full
                // path stays in FilePath for processing.
                FileName = Path.GetFileName(FilePath);
                IsFileSelected = true;
            }
        }

        private void ExecuteCancelCommand()
        {
            // Signals the token held by any running ProcessNewTemplateAsync call before closing
            // the window.
            _cancelTokenSource.Cancel();
            _windowService.CloseAddTemplateWindow();
        }

        private void ValidateTemplateName(string templateName)
        {
            IReadOnlyCollection<TemplateViewModel> templates = _selectedDocumentType == null
                ? (IReadOnlyCollection<TemplateViewModel>)Array.Empty<TemplateViewModel>()
                : _selectedDocumentType.Templates;
            // Passes only for a non-blank name that no template of the selected type already uses,
            // ignoring case: with an existing "Invoice", "invoice" fails; with no type selected
            // the list is empty, so any non-blank name passes.
            Func<bool> templateNameValidationFunc = () => !string.IsNullOrWhiteSpace(templateName)
                && !templates.Any(t => t.FormName.Equals(templateName, StringComparison.OrdinalIgnoreCase));

            ValidateRule(nameof(TemplateName),
                string.Format(TemplateManagerProperties.TemplateNameMustBeUniqueNonEmptyValue), templateNameValidationFunc);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the managed token source needs releasing; the disposing false path has
                // nothing to free.
                _cancelTokenSource?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
