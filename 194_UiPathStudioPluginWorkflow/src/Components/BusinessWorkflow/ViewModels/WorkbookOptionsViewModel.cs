using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.ViewModels
{
    /// <summary>
    /// The workbook options of a new business project, as its dialog edits them: a new workbook is
    /// made, or an existing one (which must exist) is picked; the advanced options can be hidden.
    /// The options given are not changed: <see cref="GetAsTemplateOptions"/> gives the edited copy.
    /// </summary>
    public class WorkbookOptionsViewModel : NotifyDataErrorInfoImpl
    {
        private static readonly PersistenceOptions s_workbookFiles = new PersistenceOptions
        {
            FileDescription = "Excel",
            Filters = new[] { "*.xlsx", "*.xlsm", "*.xls" },
        };

        private readonly IDialogService _dialogService;
        private readonly IExtendedFileSystem _fileSystem;
        private readonly BusinessWorkbookOptions _options;
        private bool _hideAdvancedOptionControl;

        public WorkbookOptionsViewModel(IDialogService dialogService, IExtendedFileSystem fileSystem, BusinessWorkbookOptions options)
        {
            _dialogService = dialogService;
            _fileSystem = fileSystem;
            _options = options?.Clone() ?? new BusinessWorkbookOptions { CreateNewFile = true };

            SelectFileCommand = new Command(SelectFileExecute, () => !CreateNewFile);
            AddRule(new ValidationRule(CheckWorkbookFile, nameof(FilePath), nameof(CreateNewFile)), new List<string> { nameof(FilePath), nameof(CreateNewFile) }, new List<string> { nameof(FilePath) });
        }

        public Command SelectFileCommand { get; }

        public string FilePath
        {
            get => _options.FilePath;
            set => Set(value, _options.FilePath, v => _options.FilePath = v);
        }

        public bool AutoSave
        {
            get => _options.AutoSave;
            set => Set(value, _options.AutoSave, v => _options.AutoSave = v);
        }

        public bool OpenExcelAtRuntime
        {
            get => _options.OpenExcelAtRuntime;
            set => Set(value, _options.OpenExcelAtRuntime, v => _options.OpenExcelAtRuntime = v);
        }

        public bool CreateNewFile
        {
            get => _options.CreateNewFile;
            set
            {
                if (Set(value, _options.CreateNewFile, v => _options.CreateNewFile = v))
                {
                    SelectFileCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Hides the advanced options (shown only for the blank template).</summary>
        public bool HideAdvancedOptionControl
        {
            get => _hideAdvancedOptionControl;
            set => SetIfChanged(value, ref _hideAdvancedOptionControl);
        }

        /// <summary>A copy of the options as edited.</summary>
        public BusinessWorkbookOptions GetAsTemplateOptions() => _options.Clone();

        protected override Dictionary<string, object> GetPropertiesValues() => new Dictionary<string, object>
        {
            { nameof(FilePath), FilePath?.Trim() },
            { nameof(CreateNewFile), CreateNewFile },
        };

        /// <summary>An existing workbook must be given, and must exist, unless a new one is made.</summary>
        private IValidationResult CheckWorkbookFile(Dictionary<string, object> values)
        {
            if (values[nameof(CreateNewFile)] is true)
            {
                return ValidationResult.EmptyResult;
            }

            var path = values[nameof(FilePath)] as string;
            return !string.IsNullOrEmpty(path) && _fileSystem.File.Exists(path)
                ? ValidationResult.EmptyResult
                : ValidationResult.Error(string.Format(LocalizationResources.strings.OpenWorkbook_CantFindFile, path));
        }

        private void SelectFileExecute()
        {
            if (_dialogService.ShowOpenDialog(LocalizationResources.strings.ConfigureWorkspace_OpenExcel, new[] { s_workbookFiles }, out _, out var files) == true)
            {
                var file = files?.FirstOrDefault();
                if (file != null)
                {
                    FilePath = file;
                }
            }
        }

        private bool Set<T>(T value, T current, System.Action<T> assign, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(value, current))
            {
                return false;
            }

            assign(value);
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
