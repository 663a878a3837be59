/*
 * Backs one template row under a document type, holding its ID, display name, original-files state
 * and warning text. Setting its check box raises ItemSelectionChanged so a parent can refresh
 * selection-dependent state. Edit opens the template through the processing service on a
 * background task and passes the main window handle. Remove asks for confirmation, deletes through
 * the processing service off the UI thread and, on success, removes this row from the owning
 * DocumentTypeViewModel's Templates on the thread that started the delete. Failures are traced and
 * reported through the dialog service.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    internal class TemplateViewModel : ViewModelBase, ITemplateItemViewModel
    {
        private readonly DocumentTypeViewModel _documentTypeViewModel;
        private readonly TemplateProcessingService _processingService;
        private readonly IDialogService _dialogService;
        private readonly TemplateManagerWindowService _windowService;

        private string _formName;
        private readonly string _folderForOriginalFiles;
        private bool _isChecked;
        private string _warningText;

        public TemplateViewModel(TemplateInfo templateInfo, 
            DocumentTypeViewModel documentTypeViewModel, 
            TemplateProcessingService processingService, 
            IDialogService dialogService,
            TemplateManagerWindowService windowService)
        {
            documentTypeViewModel.NotNull(nameof(documentTypeViewModel));
            processingService.NotNull(nameof(processingService));
            dialogService.NotNull(nameof(dialogService));
            windowService.NotNull(nameof(windowService));

            FormId = templateInfo.FormId;
            _formName = templateInfo.FormName;
            HasOriginalFilesPresent = templateInfo.HasOriginalFiles;
            _folderForOriginalFiles = templateInfo.FolderForOriginalFiles;
            _documentTypeViewModel = documentTypeViewModel;
            _processingService = processingService;
            _dialogService = dialogService;
            _windowService = windowService;
            // Assigned through the setter so the HasWarnings change is raised along with
            // WarningText.
            WarningText = templateInfo.WarningText;

            EditCommand = new RelayCommand(_ => ExecuteEditCommand());
            RemoveCommand = new RelayCommand(_ => ExecuteRemoveCommand());
        }

        public ICommand EditCommand { get; }
        public ICommand RemoveCommand { get; }
        public string FormId { get; }
        
        public string FormName
        {
            get => _formName;
            set
            {
                _formName = value;
                OnPropertyChanged(nameof(FormName));
            }
        }
        
        /// <summary>
        /// The first five characters of FormId; Substring throws if FormId is shorter than five.
        /// For example, a FormId of a1b2c3d4 gives a1b2c.
        /// </summary>
        public string UserVisibleTemplateId => FormId.Substring(0, 5);

        public bool HasOriginalFilesPresent { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // ItemSelectionChanged is raised on every assignment, even when the value is
                // unchanged; no PropertyChanged is raised for IsChecked.
                _isChecked = value;
                OnItemSelectionChanged();
            }
        }

        public string MissingOriginalFilesToolTip => string.Format(Properties.TemplateManager.EditDisabledBecauseOriginalFilesAreMissing, _folderForOriginalFiles);

        /// <summary>
        /// Depends only on whether a folder was supplied, not on HasOriginalFilesPresent.
        /// </summary>
        public bool DisplayOriginalFilesMissingToolTip => !string.IsNullOrEmpty(_folderForOriginalFiles);

        public string WarningText
        {
            get => _warningText;
            set
            {
                _warningText = value;
                OnPropertyChanged(nameof(WarningText));
                OnPropertyChanged(nameof(HasWarnings));
            }
        }

        public bool HasWarnings => !string.IsNullOrEmpty(WarningText);

        public event EventHandler<EventArgs> ItemSelectionChanged;

        private void OnItemSelectionChanged()
        {
			ItemSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ExecuteEditCommand()
        {
            // The edit runs as a background task that is not awaited; errors are caught inside it
            // and shown as a message.
            Task.Run(async () =>
            {
                try
                {
                    await _processingService.EditExistingTemplate(FormId, _windowService.GetMainWindowHandle());
                }
                catch (Exception e)
                {
                    Trace.TraceError($"There was an error editing the template with ID {FormId} and name {FormName}:{e}");
                    _dialogService.ShowMessage(Properties.TemplateManager.ErrorProcessingTemplate, null);
                }
            });
        }

        private void ExecuteRemoveCommand()
        {
            // DeleteTemplate runs only when the user confirms; nothing is passed for the No
            // answer.
            _dialogService.ShowYesNo(Properties.TemplateManager.TemplateManagerWindowTitle, Properties.TemplateManager.AreYouSureYouWantToDeleteTemplate,
                DeleteTemplate,
                null);
        }

        public void DeleteTemplate()
        {
            // Captured before Task.Run so the continuation runs on the caller's context, where the
            // bound Templates collection is changed. It throws InvalidOperationException when the
            // caller has no synchronization context.
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            Task.Run(async () =>
                {
                    try
                    {
                        await _processingService.RemoveTemplate(FormId);
                        return true;
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError($"There was an error trying to remove template with ID {FormId} and name {FormName}:{e}");
                        _dialogService.ShowMessage(
                            Properties.TemplateManager.ThereWasAnErrorDeletingTemplate,
                            null);
                        // The error has already been reported here, so the continuation only needs
                        // the false result to skip removal.
                        return false;
                    }
                })
                .ContinueWith((isSuccesful) =>
                {
                    // Reading Result does not throw here, because the task catches every exception
                    // and returns a bool.
                    if (isSuccesful.Result)
                    {
                        // Single throws if no row, or more than one row, has this FormId ignoring
                        // case.
                        var templateViewModelToRemove = _documentTypeViewModel.Templates
                            .Single(t => string.Equals(t.FormId, FormId, StringComparison.OrdinalIgnoreCase));
                        _documentTypeViewModel.Templates.Remove(templateViewModelToRemove);
                    }
                }, taskScheduler);
        }
    }
}
