/*
 * Shows the new-item wizard dialog for a workflow template or a project template and writes the
 * user's choice back into that template. For a workflow, Prompt checks project write access and
 * builds a view model with a title, description, starting folder, extension, file-name and folder
 * validation rules, and a free file name. It then shows the dialog modally with commands disabled
 * and afterwards copies the chosen name and path into the template. For a project, the view model
 * starts at the default project folder, and the wizard setup object configures it before the
 * dialog and applies it after a confirmation. The view-creation methods are virtual, so derived
 * classes can supply a different window.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Windows;
using UiPath.Project;
using UiPath.Studio.App.Desktop.Dialogs;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Properties;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow
{
    public class TemplatePrompt  : Shared.NewItemWizard.IProjectTemplatePrompt, IWorkflowTemplatePrompt
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly IProjectService _projectService;

        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly UiPath.Studio.Shared.MVVM.Commands.Interfaces.ICommandManager _commandManager;
        protected readonly INewProjectWizardSetup _newProjectWizardSetup;
        private readonly Func<string, NewItemWizardViewModel> _newItemWizardViewModelFactory;
        private readonly Func<NewFileValidationRules> _newFileValidationFactory;
        protected readonly Func<NewProjectValidationRules> _newProjectValidationFactory;
        protected readonly NewItemWizardFileSystemService _fileSystemUtils;
       
        public TemplatePrompt(IMessageBoxService messageBoxService, IProjectService projectService, IExtendedFileSystem extendedFileSystem, 
            UiPath.Studio.Shared.MVVM.Commands.Interfaces.ICommandManager commandManager, INewProjectWizardSetup newProjectWizardSetup, 
            Func<string, NewItemWizardViewModel> newItemWizardViewModelFactory, Func<NewFileValidationRules> newFileValidationFactory,
            Func<NewProjectValidationRules> newProjectValidationFactory)
        {
            _messageBoxService = messageBoxService;
            _projectService = projectService;
            _extendedFileSystem = extendedFileSystem;
            _commandManager = commandManager;
            _newProjectWizardSetup = newProjectWizardSetup;
            _newItemWizardViewModelFactory = newItemWizardViewModelFactory;
            _newFileValidationFactory = newFileValidationFactory;
            _newProjectValidationFactory = newProjectValidationFactory;

            // Built on the same extended file system; it proposes free file names and composes the
            // final file path.
            _fileSystemUtils = new NewItemWizardFileSystemService(_extendedFileSystem);
        }

        public bool Prompt(PromptableWorkflowTemplate workflowTemplate)
        {
            // Returns false without showing a dialog when the template needs write access the
            // project does not allow, or when no view model can be built. A true return only means
            // the dialog was shown; whether the user confirmed is stored in the template's Result.
            if (workflowTemplate.RequiresProjectWriteAccess && !_projectService.CanEditProject())
            {
                return false;
            }
            
            var viewModel = GetViewModelForWorkflowTemplate(workflowTemplate);
            if (viewModel == null)
            {
                return false;
            }

            var view = GetViewForWorkflowTemplate(viewModel);
            // Application.Current is null outside a running WPF application, and in that case the
            // window gets no owner.
            view.Owner = Application.Current?.MainWindow;
            // This call blocks until the dialog closes, so the view model is read only after the
            // user has finished.
            view.ShowDialogAndDisableCommands(_commandManager);

            SetWorkflowTemplateResult(workflowTemplate, viewModel);

            return true;
        }

        public virtual bool Prompt(Shared.Project.Templates.ProjectTemplate projectTemplate)
        {
            var directoryPath = _newProjectWizardSetup.GetDefaultProjectFolder();
            var viewModel = _newItemWizardViewModelFactory.Invoke(directoryPath);
            _newProjectWizardSetup.Setup(projectTemplate, viewModel);

            var view = GetViewForProjectTemplate(viewModel);
            view.Owner = Application.Current?.MainWindow;
            view.ShowDialogAndDisableCommands(_commandManager);
            if (viewModel.UserConfirmedSelection)
            {
                _newProjectWizardSetup.Apply(projectTemplate, viewModel);
            }
            
            // Result is set on every path, to false on cancel, while the method itself always
            // returns true.
            projectTemplate.Result = viewModel.UserConfirmedSelection;

            return true;
        }

        public virtual BaseWindow GetViewForWorkflowTemplate(NewItemWizardViewModel viewModel)
        {
            return new NewItemWizardWindow(viewModel);
        }

        public virtual BaseWindow GetViewForProjectTemplate(NewItemWizardViewModel viewModel)
        {
            return new NewItemWizardWindow(viewModel);
        }

        internal NewItemWizardViewModel GetViewModelForWorkflowTemplate(PromptableWorkflowTemplate workflowTemplate)
        {
            // With no open project there is no root to anchor the wizard, so null is returned and
            // Prompt returns false.
            if (_projectService.CurrentProject == null)
            {
                return null;
            }

            // Falls back to the project root when the template gives no location, or when neither
            // that location nor any of its ancestors exists.
            if (!TryGetValidDirectory(workflowTemplate.Location, out var destination))
            {
                destination = _projectService.CurrentProject.Root.Location;
            }

            // An explicit NewTemplateTitle takes precedence; otherwise the localized format is
            // filled with the template name.
            var titleString = workflowTemplate.NewTemplateTitle ?? 
                              string.Format(LocalizationResources.strings.NewProjectWizardTitleTemplate, workflowTemplate.TemplateName);
            // The factory always receives the project root, while Location is set separately to
            // the resolved destination, which can be a subfolder.
            var newItemWizardViewModel = _newItemWizardViewModelFactory.Invoke(_projectService.CurrentProject.Root.Location);
            newItemWizardViewModel.DialogTitle = titleString;
            newItemWizardViewModel.Title = titleString;
            newItemWizardViewModel.TemplateDescription = workflowTemplate.TemplateDescription;
            newItemWizardViewModel.Location = destination;
            newItemWizardViewModel.Extension = WorkflowDocumentTemplates.WorkflowExtension;

            var validationRule = _newFileValidationFactory.Invoke().WithArguments(nameof(newItemWizardViewModel.Name), nameof(newItemWizardViewModel.Location),
                nameof(newItemWizardViewModel.Extension));
            newItemWizardViewModel.AddRule(validationRule, new[] {nameof(newItemWizardViewModel.Name), nameof(newItemWizardViewModel.Location)}, new[] { nameof(newItemWizardViewModel.Name)});

            // Both folder rules capture the resolved destination rather than the project root and
            // check the Location value.
            var projectLocationValidation =
                new ValidationRule(parameters => CheckWorkflowDirectoryInSubpath(parameters, nameof(newItemWizardViewModel.Location), destination));
            var wrongNameValidation =
                new ValidationRule(parameters => CheckWorkflowValidDirectory(parameters, nameof(newItemWizardViewModel.Location), destination));
            newItemWizardViewModel.AddRule(projectLocationValidation, new[] { nameof(newItemWizardViewModel.Location) }, true);
            newItemWizardViewModel.AddRule(wrongNameValidation, new[] { nameof(newItemWizardViewModel.Location) }, true);

            // Proposes a file name that is not yet taken in the destination, based on the template
            // name and the workflow extension.
            newItemWizardViewModel.Name = _fileSystemUtils.GetAvailableProjectFileName(destination, workflowTemplate.TemplateName, WorkflowDocumentTemplates.WorkflowExtension);

            return newItemWizardViewModel;
        }

        /// <summary>
        /// Walks up from the given path to the nearest folder that exists; for example, C:\P\a\b
        /// becomes C:\P when only C:\P exists, and the result is false when even the root is
        /// missing.
        /// </summary>
        private bool TryGetValidDirectory(string location, out string filteredLocation)
        {
            filteredLocation = null;

            if (string.IsNullOrEmpty(location))
            {
                return false;
            }

            IDirectoryInfo directoryInfo = _extendedFileSystem.DirectoryInfo.FromDirectoryName(location);

            while (directoryInfo != null && !directoryInfo.Exists)
            {
                directoryInfo = directoryInfo.Parent;
            }

            filteredLocation = directoryInfo?.FullName;
            return filteredLocation != null;
        }

        protected virtual void SetWorkflowTemplateResult(PromptableWorkflowTemplate workflowTemplate, NewItemWizardViewModel model)
        {
            // The path is computed only after a confirmation; if computing it fails, DocumentName
            // and Destination keep their old values but Result is still set to true.
            if (model.UserConfirmedSelection && TryGetPath(model, GetFilePath, out string filePath))
            {
                // DocumentName is the entered name with the extension removed and surrounding
                // whitespace trimmed.
                workflowTemplate.DocumentName =
                    PathExtensions.RemoveExtension(model.Name, model.Extension).Trim();
                workflowTemplate.Destination = filePath;
            }
            workflowTemplate.Result = model.UserConfirmedSelection;
        }

        /// <summary>
        /// Any exception from the path getter is shown to the user and turned into false; an empty
        /// path also gives false, but without a message.
        /// </summary>
        private bool TryGetPath(NewItemWizardViewModel model, Func<NewItemWizardViewModel, string> pathGetMethod, out string path)
        {
            try
            {
                path = pathGetMethod.Invoke(model);
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }
                return true; 
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(errorDetails: e);
                path = null;
                return false;
            }
        }
        
        private string GetFilePath(NewItemWizardViewModel model)
        {
            // The extension is added again to the path built from the folder, the name and the
            // extension.
            return _fileSystemUtils.GetFilePath(model.Location, model.Name, model.Extension).AddExtension(model.Extension);
        }

        /// <summary>
        /// The flag is true when the Location value equals projectPath or lies beneath it; because
        /// &amp;&amp; binds tighter than ||, the equality test runs even when projectPath is null.
        /// If the Location key is missing, the flag stays false.
        /// </summary>
        private ValidationResult CheckWorkflowDirectoryInSubpath(System.Collections.Generic.Dictionary<string, object> parameters, string pathMember,
            string projectPath)
        {
            var isWrongDirectory = false;

            if (parameters.TryGetValue(pathMember, out var path))
            {
                var directoryPath = path as string;
                isWrongDirectory = projectPath != null &&
                                   projectPath.IsPathBaseOf(directoryPath) || directoryPath.IsPathEqual(projectPath);
            }

            return new ValidationResult(isWrongDirectory.ToValidationStatus(),
                LocalizationResources.ExceptionMessages.WrongWorkflowDirectory);
        }

        /// <summary>
        /// The flag is true only when Location is neither equal to nor under any of the six
        /// dot-folders in projectPath; for example, projectPath C:\P with Location C:\P\.local\x
        /// gives false.
        /// </summary>
        private ValidationResult CheckWorkflowValidDirectory(System.Collections.Generic.Dictionary<string, object> parameters, string pathMember,
            string projectPath)
        {
            var isWrongDirectory = false;

            if (parameters.TryGetValue(pathMember, out var path))
            {
                var directoryPath = path as string;
                isWrongDirectory = !Path.Combine(projectPath, ".objects").ToString().IsPathEqualOrBaseOf(directoryPath) &&
                                   !Path.Combine(projectPath, ".entities").ToString().IsPathEqualOrBaseOf(directoryPath) &&
                                   !Path.Combine(projectPath, ".screenshots").ToString().IsPathEqualOrBaseOf(directoryPath) &&
                                   !Path.Combine(projectPath, ".settings").ToString().IsPathEqualOrBaseOf(directoryPath) &&
                                   !Path.Combine(projectPath, ".local").ToString().IsPathEqualOrBaseOf(directoryPath) &&
                                   !Path.Combine(projectPath, ".tmh").ToString().IsPathEqualOrBaseOf(directoryPath);
            }

            return new ValidationResult(isWrongDirectory.ToValidationStatus(),
                LocalizationResources.ExceptionMessages.InvalidWorkflowDirectory);
        }
    }
}
