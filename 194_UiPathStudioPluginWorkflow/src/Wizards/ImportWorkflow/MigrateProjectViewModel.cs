/*
 * Holds the choices made in the project-migration dialog and runs the migration through
 * IProjectMigrationService, which receives this object as the IMigratedProject. Setup must be
 * called first: it stores OriginalProject and fills in the default name, location, description and
 * overwrite flag that MigrateAsync later reads. Validation rules cover the new name and root
 * location, and CanConvert combines their result with the overwrite flag. MigrateAsync runs on the
 * dispatcher, works out the target path, and reports failures through the message box service. It
 * returns a plain success flag.
 */
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow
{
    public sealed class MigrateProjectViewModel : NotifyDataErrorInfoImpl, IMigratedProject
    {
        private string _newRootPath;
        private string _newDisplayName;
        private string _newDescription;
        private string _dialogDescription;
        private bool _overwriteInitialProject;

        private readonly IProjectMigrationService _migrationService;
        private readonly ISourceControlInfoService _sourceControlInfoService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDialogService _dialogService;
        private readonly IFileSystem _fileSystem;
        private readonly IAsyncValidator _asyncValidator;

        public MigrateProjectViewModel(IProjectMigrationService migrationService,
            ISourceControlInfoService sourceControlInfoService,
            ICommandFactory commandFactory, IDispatcherService dispatcherService,
            IMessageBoxService messageBoxService, IDialogService dialogService,
            IFileSystem fileSystem, IAsyncValidator asyncValidator)
        {
            _migrationService = migrationService;
            _sourceControlInfoService = sourceControlInfoService;
            _dispatcherService = dispatcherService;
            _messageBoxService = messageBoxService;
            _dialogService = dialogService;
            _fileSystem = fileSystem;
            _asyncValidator = asyncValidator;
            SelectProjectPathCommand = commandFactory.CreateTaskCommand(ExecuteSelectProjectPath);
            // CanConvert depends on IsValid, so each change in the validation errors raises a
            // change notification for CanConvert as well.
            ErrorsChanged += (s, e) => OnPropertyChanged(nameof(CanConvert));

            InitializeRules();
        }

        /// <summary>
        /// Computed on each read from the source-control service, so nothing is raised when it
        /// changes; Setup raises the notification by hand.
        /// </summary>
        public bool IsVersioned => _sourceControlInfoService.GetCurrentProjectSourceControlInfo() != null;

        /// <summary>
        /// Overwriting skips the need for a new name and location, so the dialog can convert even
        /// while those fields have validation errors.
        /// </summary>
        public bool CanConvert => IsValid || OverwriteInitialProject;

        public TaskCommand SelectProjectPathCommand { get; }

        public IProject OriginalProject { get; private set; }

        public bool OverwriteInitialProject
        {
            get => _overwriteInitialProject;
            set
            {
                SetIfChanged(value, ref _overwriteInitialProject);

                // Raised on every set, even when the value did not change, because CanConvert
                // depends on this flag.
                OnPropertyChanged(nameof(CanConvert));
            }
        }

        public string NewPath { get; private set; }

        public string NewRootPath
        {
            get => _newRootPath;
            set
            {
                // The folder rule checks the name and the root path together, so a new root path
                // revalidates NewDisplayName as well.
                if (SetIfChanged(value, ref _newRootPath))
                {
                    Validate(nameof(NewDisplayName));
                }
            }
        }

        public string NewDisplayName
        {
            get => _newDisplayName;
            set => SetIfChanged(value, ref _newDisplayName);
        }

        public string NewDescription
        {
            get => _newDescription;
            set => SetIfChanged(value, ref _newDescription);
        }

        public string DialogDescription
        {
            get => _dialogDescription;
            set => SetIfChanged(value, ref _dialogDescription);
        }

        public ProjectPackage[] AddedDependencies { get; private set; }

        public void Setup(IProject project, ProjectPackage[] addedDependencies, string dialogDescription = null)
        {
            // Overwriting is forced on for versioned projects and Portable projects; the user can
            // still change the flag afterwards through the property.
            OverwriteInitialProject = IsVersioned || project.TargetFramework == TargetFramework.Portable;
            OriginalProject = project;
            NewRootPath = _fileSystem.Path.GetDirectoryName(project.Root.Location);
            NewDisplayName = string.Format(strings.MigrateWorkflows_NameStringFormat, project.DisplayName);
            NewDescription = project.Description;
            AddedDependencies = addedDependencies;
            DialogDescription = dialogDescription ?? strings.MigrateWorkflows_Subtitle;
            OnPropertyChanged(nameof(IsVersioned));
        }

        public async Task<bool> MigrateAsync()
        {
            var success = false;

            await _dispatcherService.InvokeAsync(async () =>
            {
                // For example, root "C:\Work" and name "MyProject" give NewPath
                // "C:\Work\MyProject" when not overwriting; when overwriting, the original
                // project's directory is used.
                NewPath = OverwriteInitialProject ? OriginalProject.Directory : _fileSystem.Path.Combine(NewRootPath, NewDisplayName);
                if (OverwriteInitialProject)
                {
                    // When overwriting, the name, description and root path are reset to the
                    // original project's values, so the migration service never sees edits made in
                    // the dialog.
                    NewDisplayName = OriginalProject.DisplayName;
                    NewDescription = OriginalProject.Description;
                    NewRootPath = _fileSystem.Path.GetDirectoryName(OriginalProject.Root.Location);
                }

                try
                {
                    var errorMessage = await _migrationService.MigrateAsync(this);
                    // The service signals success with a null message; any text it returns is
                    // shown as the error, and success stays false.
                    success = errorMessage == null;
                    if (!success)
                    {
                        _messageBoxService.ShowError(errorMessage, strings.MigrateProject_Error);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is shown with a generic message, and success stays false, so
                    // the caller gets false rather than an exception.
                    _messageBoxService.ShowError(strings.MigrateProject_Failed, strings.MigrateProject_Error, ex);
                }
            });

            return success;
        }

        private async Task ExecuteSelectProjectPath()
        {
            // The dialog returns a nullable bool, so only an explicit true replaces the path; on
            // cancel the current root path is kept.
            if (_dialogService.ShowSelectFolderDialog(strings.MigrateWorkflows_CopyProject, NewRootPath, out var newRootPath) == true)
            {
                NewRootPath = newRootPath;
            }
        }

        /// <summary>
        /// The validation rules receive trimmed values, so leading or trailing spaces in the name
        /// or path do not change the result.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                { nameof(NewDisplayName), NewDisplayName?.Trim() },
                { nameof(NewRootPath), NewRootPath?.Trim() },
            };
        }

        private void InitializeRules()
        {
            // This rule receives both the name and the root path, which is why the NewRootPath
            // setter revalidates NewDisplayName.
            var newFolderValidationRules =
                new NewFolderValidationRules(_fileSystem, _asyncValidator)
                    .WithArguments(
                        nameof(NewDisplayName),
                        nameof(NewRootPath),
                        propertyDisplayName: strings.Name);

            var newProjectValidationRules =
                new NewProjectValidationRules(_fileSystem, _asyncValidator)
                    .WithArguments(
                        nameof(NewDisplayName),
                        propertyDisplayName: strings.Name);

            var pathValidationRules =
                new PathValidationRules()
                    .WithArguments(nameof(NewRootPath), propertyDisplayName: strings.Location);

            AddRule(newFolderValidationRules, new List<string> { nameof(NewDisplayName) });
            AddRule(newProjectValidationRules, new List<string> { nameof(NewDisplayName) });
            AddRule(pathValidationRules, new List<string> { nameof(NewRootPath) });
        }
    }
}
