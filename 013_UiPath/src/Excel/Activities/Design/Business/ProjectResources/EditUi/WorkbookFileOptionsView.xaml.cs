/*
 * Provides the dialog view and view model for editing a workbook-file project resource: its path,
 * an optional password and the name the resource is stored under. The view model keeps FilePath,
 * NameForLater and Password, and re-runs validation whenever the path or name changes. Each
 * validation result goes to HasErrors and to the host's setIsValid callback. Stored options come
 * in through LoadOptions and go back out through GetOptions under the same "WorkbookPath" and
 * "Password" keys. Picking a file through SelectFileCommand also replaces the resource name with
 * one derived from the file name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;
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
    /// Interaction logic for WorkbookFileOptionsView.xaml
    /// </summary>
    public partial class WorkbookFileOptionsView : UserControl
    {
        public SolidColorBrush IconNormalGray { get; set; }

        public WorkbookFileOptionsView()
        {
            // Falls back to dark gray when there is no running Application or the resource is
            // missing; it is set before InitializeComponent so it already holds a value while the
            // XAML loads.
            this.IconNormalGray = (System.Windows.Application.Current?.TryFindResource("IconNormalGray") as SolidColorBrush) ?? Brushes.DarkGray;
            InitializeComponent();
        }

        private void BrowseWorkspaceFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Only moves focus to the path text box; the file dialog itself is opened through the
            // view model's SelectFileCommand.
            WorkspaceFileTextBox.Focus();
        }

        private void EditPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be data-bound, so each
            // change is copied into the view model by hand; nothing copies a view-model password
            // back into the box.
            if (DataContext is WorkbookFileOptionsViewModel viewModel)
            {
                viewModel.Password = EditPassword.Password;
            }
        }
    }
    #region Internal Classes
    /// <summary>
    /// Backs the workbook-file dialog; HasErrors reflects the last Validate result, while GetErrors
    /// reports only resource-name problems.
    /// </summary>
    internal class WorkbookFileOptionsViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region Fields
        /// <summary>
        /// Name of the resource being edited, or null when creating a new one; Validate and
        /// GetErrors compare NameForLater against it.
        /// </summary>
        private readonly string _resourceName;

        private readonly string _workflowId;

        /// <summary>
        /// Host callback that receives every validity change, for example to enable or disable a
        /// confirm button.
        /// </summary>
        private readonly Action<bool> _setIsValid;

        private string _filePath;

        private string _nameForLater;

        private string _password;

        private bool _isValid;

        private readonly ExpressionResourceServiceBase _expressionResourceService;
        #endregion

        #region Constructors
        public WorkbookFileOptionsViewModel(string resourceName, string workflowId, Action<bool> setIsValid)
        {
            _resourceName = resourceName;
            _workflowId = workflowId;
            _setIsValid = setIsValid;
            // Must be resolved before NameForLater is assigned, because that setter runs Validate,
            // which calls the service.
            _expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(nameof(ExpressionResourceServiceBase));

            // For a new resource a name is generated from the default variable name; with FilePath
            // still null, this first Validate always reports invalid.
            NameForLater = resourceName ?? _expressionResourceService.GenerateResourceName(_workflowId, ExcelApplicationCard.DefaultVariableName);

            SelectFileCommand = new Command(SelectFileExecute);
            setIsValid?.Invoke(false);
        }
        #endregion

        #region Properties
        public ICommand SelectFileCommand { get; }

        public string FilePath
        {
            get => _filePath;
            set
            {
                // Validation and preview run only on a real change; assigning the same string
                // raises nothing.
                if (SetIfChanged(value, ref _filePath))
                {
                    Validate();
                    var itemResult = _expressionResourceService.GenerateDynamicString(_filePath);
                    // FilePathPreview has a private setter with no notification of its own, so the
                    // change is raised on the next line.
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

        public string Password
        {
            get => _password;
            set
            {
                // The password takes no part in validation, so no Validate call follows.
                SetIfChanged(value, ref _password);
            }
        }
        #endregion

        #region Methods

        public void LoadOptions(Dictionary<string, string> options)
        {
            if (options is null)
            {
                return;
            }

            // Missing keys clear the field to null rather than keeping the current value; stored
            // values are expanded before use.
            FilePath = options.TryGetValue("WorkbookPath", out var path) ? _expressionResourceService.ExpandString(path) : null;
            Password = options.TryGetValue("Password", out var password) ? _expressionResourceService.ExpandString(password) : null;
        }

        public Dictionary<string, object> GetOptions()
        {
            var option = new Dictionary<string, object>
            {
                { "WorkbookPath", FilePath },
                { "Password", Password }
            };
            return option;
        }
        #endregion

        #region INotifyProperty

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region INotifyDataErrorInfo
        public bool HasErrors => !_isValid;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// Only NameForLater can yield an error, and only when it differs from the original name;
        /// the result is produced lazily each time it is enumerated. HasErrors can still be true
        /// with nothing yielded here, for example when the path is blank.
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

        #region Methods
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
            // The chosen absolute path is made relative to the current working directory before it
            // is stored.
            FilePath = FilePathControl.GetRelativePath(System.IO.Directory.GetCurrentDirectory(), selectedFilePath);
            if (!FilePath.IsNullOrEmpty())
            {
                // Overwrites any name typed earlier; for example "Reports\Q1.xlsx" becomes
                // GenerateResourceName(workflowId, "Q1").
                NameForLater = _expressionResourceService.GenerateResourceName(_workflowId, System.IO.Path.GetFileNameWithoutExtension(FilePath));
            }
        }

        private void Validate()
        {
            // Valid when the name is either the unchanged original of an existing resource or
            // accepted by the service, and the path is not blank. For example, editing resource
            // "Book1" while keeping the name "Book1" with path "a.xlsx" passes without asking the
            // service.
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

        #region INotifyPropertyChanged impl.

        /// <summary>
        /// Uses default equality (ordinal for strings); the property name comes from the calling
        /// setter. Returns true only when the field was replaced and PropertyChanged was raised.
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
            // Maps the service's error ids to localized messages; an unknown id is shown as-is.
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
    }
    #endregion
}
