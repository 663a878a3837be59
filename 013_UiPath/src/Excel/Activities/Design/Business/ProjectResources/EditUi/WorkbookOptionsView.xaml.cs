/*
 * Provides the dialog view and view model for editing a workbook project resource: path, resource
 * name, auto-save, read-only and read-formatting choices. As in the file-only variant, path and
 * name changes trigger Validate, which pushes validity to HasErrors and the host's setIsValid
 * callback. LoadOptions parses the stored string dictionary, filling in defaults for missing or
 * malformed entries. GetOptions writes back the same keys, with the formatting choice as a
 * nullable int. The workspace flag has no public property; it is only carried from LoadOptions
 * through to GetOptions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Excel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Activities.Presentation;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.PackageServices.ProjectResources;
using ValidationError = UiPath.Excel.Activities.Design.PackageServices.ProjectResources.ValidationError;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources.EditUi
{
    /// <summary>
    /// Interaction logic for WorkbookOptionsView.xaml
    /// </summary>
    public partial class WorkbookOptionsView : UserControl
    {
        public SolidColorBrush IconNormalGray { get; set; }

        public WorkbookOptionsView()
        {
            // Falls back to dark gray when there is no running Application or the resource is
            // missing, and is assigned before InitializeComponent runs.
            this.IconNormalGray = (System.Windows.Application.Current?.TryFindResource("IconNormalGray") as SolidColorBrush) ?? Brushes.DarkGray;
            InitializeComponent();
        }

        private void BrowseWorkspaceFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Only focuses the path box; browsing is handled by the view model's
            // SelectFileCommand.
            WorkspaceFileTextBox.Focus();
        }
    }

    internal class WorkbookOptionsViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private readonly string _resourceName;
        private readonly string _workflowId;
        private readonly Action<bool> _setIsValid;

        private string _filePath;

        private string _nameForLater;

        private bool _autoSave;

        private bool _isReadOnly;

        private bool _isWorkspace;

        private ReadFormattingOptionViewModel _readFormatting;

        private bool _isValid;

        private readonly ExpressionResourceServiceBase _expressionResourceService;

        public WorkbookOptionsViewModel(string resourceName, string workflowId, Action<bool> setIsValid)
        {
            _resourceName = resourceName;
            _workflowId = workflowId;
            _setIsValid = setIsValid;
            // Resolved before NameForLater is set, since that setter's Validate depends on it.
            _expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(nameof(ExpressionResourceServiceBase));

            // With FilePath still null, the Validate triggered here always reports invalid.
            NameForLater = resourceName ?? _expressionResourceService.GenerateResourceName(_workflowId, ExcelApplicationCard.DefaultVariableName);

            SelectFileCommand = new Command(SelectFileExecute);
            setIsValid?.Invoke(false);

            // The first entry has a null value, and GetOptions stores that as a null formatting
            // entry; the other three map to the enum members.
            ReadFormattingOptions = new BindingList<ReadFormattingOptionViewModel>
            {
                new ReadFormattingOptionViewModel(Properties.UiPath_Excel_Activities_Design.ReadFormattingOptions_SameAsProject, null),
                new ReadFormattingOptionViewModel(Properties.UiPath_Excel_Activities_Design.ReadFormattingOptions_Default, UiPath.Excel.ReadFormattingOptions.Default),
                new ReadFormattingOptionViewModel(Properties.UiPath_Excel_Activities_Design.ReadFormattingOptions_RawValue, UiPath.Excel.ReadFormattingOptions.RawValue),
                new ReadFormattingOptionViewModel(Properties.UiPath_Excel_Activities_Design.ReadFormattingOptions_DisplayValue, UiPath.Excel.ReadFormattingOptions.DisplayValue)
            };

            // Starts on the null-valued first entry, which LoadOptions also falls back to.
            ReadFormatting = ReadFormattingOptions[0];
        }

        public ICommand SelectFileCommand { get; }

        public string FilePath
        {
            get => _filePath;
            set
            {
                if (SetIfChanged(value, ref _filePath))
                {
                    Validate();
                    var itemResult = _expressionResourceService.GenerateDynamicString(_filePath);
                    // FilePathPreview's setter raises nothing itself, hence the explicit
                    // notification below.
                    FilePathPreview = _expressionResourceService.GetDynamicStringPreview(itemResult);
                    OnPropertyChanged(nameof(FilePathPreview));
                }
            }
        }

        public string FilePathPreview { get; private set; }

        public string NameForLater
        {
            get => _nameForLater;
            set
            {
                if (SetIfChanged(value, ref _nameForLater))
                {
                    Validate();
                }
            }
        }

        public bool AutoSave
        {
            get => _autoSave;
            set => SetIfChanged(value, ref _autoSave);
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => SetIfChanged(value, ref _isReadOnly);
        }


        /// <summary>
        /// Selection is compared by reference, since the option class does not override equality;
        /// only instances taken from ReadFormattingOptions will match a list entry.
        /// </summary>
        public ReadFormattingOptionViewModel ReadFormatting
        {
            get => _readFormatting;
            set => SetIfChanged(value, ref _readFormatting);
        }

        public BindingList<ReadFormattingOptionViewModel> ReadFormattingOptions { get; private set; }

        public void LoadOptions(Dictionary<string, string> options)
        {
            if (options is null)
            {
                return;
            }

            // AutoSave defaults to true when the key is missing or not a valid bool, unlike the
            // other flags, which default to false.
            AutoSave = GetBoolValue(options, "AutoSave", true);
            // Stored under "Path" here, while the workbook-file dialog uses "WorkbookPath".
            if (options.TryGetValue("Path", out var path))
            {
                FilePath = _expressionResourceService.ExpandString(path);
            }
            else
            {
                FilePath = null;
            }

            IsReadOnly = GetBoolValue(options, "ReadOnly");
            _isWorkspace = GetBoolValue(options, "IsWorkspace");

            // Examples: "1" is looked up only if the enum defines 1, while "abc" or an undefined
            // number such as "99" falls back to the first entry.
            var formatting = GetIntValue(options, "ReadFormatting");
            if (formatting.HasValue && Enum.IsDefined(typeof(ReadFormattingOptions), formatting))
            {
                // Assigns the backing field directly, so no PropertyChanged is raised for
                // ReadFormatting during loading.
                _readFormatting = ReadFormattingOptions.FirstOrDefault(opt => opt.Value == (ReadFormattingOptions)formatting);
            }
            else
            {
                _readFormatting = ReadFormattingOptions[0];
            }
        }

        public Dictionary<string, object> GetOptions()
        {
            Dictionary<string, object> option = new Dictionary<string, object>
                {
                    { "AutoSave", AutoSave },
                    { "Path", FilePath },
                    { "ReadOnly", IsReadOnly },
                    { "IsWorkspace", _isWorkspace },
                    { "ReadFormatting", (int?)_readFormatting?.Value }
                };

            return option;
        }

        #region INotifyDataErrorInfo
        public bool HasErrors => !_isValid;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// Yields an error only for NameForLater and only when it differs from the original name;
        /// it is evaluated lazily on each enumeration.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            var resourceNameChanged = _resourceName != NameForLater;

            if (propertyName == nameof(NameForLater) && resourceNameChanged)
            {
                var error = _expressionResourceService.GetResourceNameValidationError(_workflowId, NameForLater);
                if (error is not null)
                {
                    yield return new ValidationError
                    {
                        Error = GetResourceNameValidationError(error)
                    };
                }
            }
        }
        #endregion

        #region Private Methods
        private void SelectFileExecute()
        {
            var openFileDialog = new OpenFileDialog { Multiselect = false, CheckFileExists = false, AddExtension = true, Filter = Constants.LocalizedExcelFilesFilter, Title = Properties.UiPath_Excel_Activities_Design.ExcelFilePathDialogTitle };
            if (openFileDialog.ShowDialog() == true)
            {
                SetSelectedFilePath(openFileDialog.FileName);
            }
        }

        internal void SetSelectedFilePath(string selectedFilePath)
        {
            // The path is made relative to the current working directory; a non-empty result also
            // replaces the resource name with one derived from the file name without its
            // extension.
            FilePath = FilePathControl.GetRelativePath(System.IO.Directory.GetCurrentDirectory(), selectedFilePath);
            if (!FilePath.IsNullOrEmpty())
            {
                NameForLater = _expressionResourceService.GenerateResourceName(_workflowId, System.IO.Path.GetFileNameWithoutExtension(FilePath));
            }
        }

        private void Validate()
        {
            // Passes when the name is the unchanged original or the service reports no error for
            // it, and the path is not blank.
            var isValid =
                ((_resourceName is not null && _resourceName == NameForLater) ||
                 (_expressionResourceService.GetResourceNameValidationError(_workflowId, NameForLater) is null))
                && !FilePath.IsNullOrWhiteSpace();
            SetValidState(isValid);
        }

        private void SetValidState(bool isValid)
        {
            _isValid = isValid;
            _setIsValid?.Invoke(isValid);
            OnPropertyChanged(nameof(HasErrors));
        }

        private bool GetBoolValue(Dictionary<string, string> options, string property, bool defaultValue = false)
        {
            // bool.TryParse ignores case and surrounding whitespace, so "TRUE" parses, while "1"
            // or "yes" fall back to the default.
            if (options.TryGetValue(property, out string value) &&
                bool.TryParse(value, out bool boolValue))
            {
                return boolValue;
            }

            return defaultValue;
        }

        private int? GetIntValue(Dictionary<string, string> options, string property)
        {
            // Returns null for a missing key or text that is not an integer, for example "abc";
            // range checking is left to the caller.
            if (options.TryGetValue(property, out string value) &&
                int.TryParse(value, out int intValue))
            {
                return intValue;
            }

            return null;
        }

        #region INotifyPropertyChanged impl.

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false without raising anything when the value is equal under default equality;
        /// otherwise it stores the value and raises PropertyChanged for the calling property.
        /// </summary>
        protected bool SetIfChanged<T>(T newValue, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
        #endregion

        private string GetResourceNameValidationError(string errorId)
        {
            // Translates the service's error ids into localized text; an unrecognized id is passed
            // through unchanged.
            switch (errorId)
            {
                case "Invalid":
                    return Properties.UiPath_Excel_Activities_Design.WorkbookOptionsViewModel_ResourceNameValidationError_Invalid;
                case "Duplicate":
                    return Properties.UiPath_Excel_Activities_Design.WorkbookOptionsViewModel_ResourceNameValidationError_Duplicate;
                case "Empty":
                    return Properties.UiPath_Excel_Activities_Design.WorkbookOptionsViewModel_ResourceNameValidationError_Empty;
                default:
                    return errorId;
            }
        }
        #endregion

        /// <summary>
        /// Pairs a display label with a formatting value for the selector; a null value is the
        /// first list entry.
        /// </summary>
        public class ReadFormattingOptionViewModel
        {
            public string Label { get; set; }
            public ReadFormattingOptions? Value { get; set; }

            public ReadFormattingOptionViewModel(string label, ReadFormattingOptions? value)
            {
                Label = label;
                Value = value;
            }
        }
    }
}
