/*
 * A dialog view model that collects a name, description and destination folder, then copies the
 * currently open project there. Initialize seeds the fields from the current project and a default
 * folder, then validates. The Name and Location rules drive IsValid, which gates both the OK
 * command and SaveButtonEnabled. On OK, the view model asks before overwriting an existing
 * Location\Name folder. It then hands itself, as the IProjectCopyModel, to the copy service along
 * with the current project directory, and reports success or failure in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Project;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Project.Contracts;
using UiPath.Studio.Shared.ViewModels;
using SharedStrings = UiPath.Studio.Shell.LocalizationResources.strings;
using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Shell.Services;
using System.Diagnostics;
using UiPath.Studio.Analytics;
using UiPath.Studio.Analytics.Events;
using UiPath.Studio.Shell.WebProjects.Views;
using System.IO.Abstractions;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.Shell.WebProjects.Models;
using UiPath.Studio.Shell.WebProjects.Services;

namespace UiPath.Studio.Shell.WebProjects.ViewModels
{
    internal sealed class SaveProjectCopyViewModel : DialogViewModelBase, IProjectCopyModel
    {
        private string _name;
        private string _description;
        private string _location;
        private readonly IProjectService _projectService;
        private readonly IDialogService _dialogService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IFileSystem _fileSystem;
        private readonly ICopyWebProjectService _copyProjectService;

        public SaveProjectCopyViewModel(ICopyWebProjectService copyProjectService,
                                IProjectService projectService,
                                NewProjectValidationRules newProjectValidationRules,
                                PathValidationRules pathValidationRules,
                                ICommandFactory commandFactory,
                                IDialogService dialogService,
                                IMessageBoxService messageBoxService,
                                IFileSystem fileSystem) : base(commandFactory)
        {
            // Lets the user pick Location through a folder dialog instead of typing it.
            SelectDestinationCommand = commandFactory.CreateCommand(ExecuteSelectLocation);
            _copyProjectService = copyProjectService;
            _projectService = projectService;
            _dialogService = dialogService;
            _messageBoxService = messageBoxService;
            _fileSystem = fileSystem;
            // Each rule is bound to one property name, so its errors are tracked against that
            // property only.
            AddRule(newProjectValidationRules.WithArguments("Name", SharedStrings.WebProject_Name), new List<string> { nameof(Name) });
            AddRule(pathValidationRules.WithArguments("Location", SharedStrings.WebProject_Location), new List<string> { nameof(Location) });
            // SaveButtonEnabled is computed from IsValid and has no setter, so bindings are told
            // to re-read it whenever the validation errors change.
            ErrorsChanged += (s, e) => OnPropertyChanged(nameof(SaveButtonEnabled));
        }

        public bool SaveButtonEnabled => IsValid;
        /// <summary>
        /// This is null when no project is open, but Initialize and the copy both read the current
        /// project.
        /// </summary>
        private string ProjectPath => _projectService.CurrentProject?.Directory;
        public Command SelectDestinationCommand { get; }

        public string Name
        {
            get => _name;
            set
            {
                // Trimming happens before comparison, so changing " App " to "App" raises no
                // change and does not re-query OK.
                value = value?.Trim();

                if (SetIfChanged(value, ref _name))
                {
                    OkCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string Description
        {
            get => _description;
            set => SetIfChanged(value, ref _description);
        }

        public string Location
        {
            get => _location;
            set
            {
                // The path is normalized before it is stored, so validation and the copy see the
                // same value the field holds.
                value = _fileSystem.TrimSpacesInNewDirectories(value);

                if (SetIfChanged(value, ref _location))
                {
                    OkCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public void Initialize()
        {
            Name = _projectService.CurrentProject.DisplayName;
            Description = _projectService.CurrentProject.Description;
            // ??= keeps a location that is already set and fills in the default projects folder
            // only when Location is null.
            Location ??= _copyProjectService.GetDefaultProjectsFolder();
            // Validation runs only after all three fields are seeded, so the OK and Save states
            // reflect the initial values.
            Validate();
        }

        protected override Dictionary<string, object> GetPropertiesValues()
        {
            // These values feed the validation rules by property name. Location is trimmed again
            // here, and Description is not validated.
            return new Dictionary<string, object>
            {
                {nameof(Name), Name },
                {nameof(Location), Location?.Trim() }
            };
        }

        protected override bool OkCommand_CanExecute(object parameter) => IsValid;

        protected override async Task<bool> OkCommand_ExecuteAsync(object parameter)
        {
            try
            {
                // For example, Location C:\Projects and Name MyApp give C:\Projects\MyApp, which
                // is the folder checked here and named in the success message.
                var projectCopyLocation = _fileSystem.Path.Combine(Location, Name);
                if (_fileSystem.Directory.Exists(projectCopyLocation))
                {
                    // Anything other than an explicit true, including false or null, cancels and
                    // returns false without copying.
                    if (_messageBoxService.ShowQuestion(string.Format(SharedStrings.WebProject_CopyOverwriteConfirmation, Name), SharedStrings.WebProject_SaveCopy) != true)
                        return false;
                }

                // The view model itself is passed as the copy model, so its current Name,
                // Description and Location define the copy.
                await _copyProjectService.CopyAsync(ProjectPath, this);
                // The base OK handling runs only after CopyAsync completes. If the copy throws,
                // control jumps to the catch and this step is skipped.
                await base.OkCommand_ExecuteAsync(parameter);
                var message = string.Format(SharedStrings.WebProject_SaveCopySuccess, projectCopyLocation);
                _messageBoxService.ShowInformation(message, SharedStrings.WebProject_SaveCopy);
                return true;
            }
            catch (Exception ex)
            {
                // A failure in the existence check, the copy or the base handler is traced and
                // shown as an error, and the method then returns false.
                UiPath.Studio.Shared.ExceptionExtensions.Trace(ex);
                _messageBoxService.ShowError(SharedStrings.WebProject_FailedSaveCopy, SharedStrings.WebProject_SaveCopy, ex);
            }

            return false;
        }

        private void ExecuteSelectLocation()
        {
            // The dialog opens at the current location, and only a confirmed selection replaces
            // Location, going through its setter's normalization.
            if (_dialogService.ShowSelectFolderDialog(Title, _location, out var path) == true)
            {
                Location = path;
            }
        }
    }
}
