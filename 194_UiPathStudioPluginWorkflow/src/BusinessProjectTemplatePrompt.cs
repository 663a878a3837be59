/*
 * Runs the new-business-project dialog for a BusinessProjectTemplate and writes the user's choices
 * back into that same template object. Prompt gets a view model from
 * GetViewModelForBusinessProject, which fills it from the template's text, the default workbook
 * options and the default project folder. It then shows the window modally with commands disabled.
 * Only when the dialog returns true does Prompt call UpdateBusinessTemplateOptions and set Result.
 * The wizard setup, file utilities and command manager used here are not declared in this class
 * and come from TemplatePrompt, which receives the shared constructor arguments.
 */
using System.Windows;
using System;
using System.IO;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.NewItemWizard;
using UiPath.Studio.Plugin.Workflow.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Shared.MVVM.Commands.Interfaces;

namespace UiPath.Studio.Plugin.Workflow
{
    internal class BusinessProjectTemplatePrompt : TemplatePrompt
    {
        /// <summary>
        /// Delegate that builds the business-project view model from a template's options; it is
        /// the only dependency this class keeps for itself.
        /// </summary>
        private readonly NewBusinessProjectViewModel.Factory _newBusinessProjectViewModelFactory;

        public BusinessProjectTemplatePrompt(
            IMessageBoxService messageBoxService,
            IProjectService projectService,
            IExtendedFileSystem extendedFileSystem,
            ICommandManager commandManager,
            INewProjectWizardSetup newProjectWizardSetup,
            Func<string, NewItemWizardViewModel> newItemWizardViewModelFactory,
            NewBusinessProjectViewModel.Factory newBusinessProjectViewModelFactory,
            Func<NewFileValidationRules> newFileValidationFactory,
            Func<NewProjectValidationRules> newProjectValidationFactory)
            : base(
                  messageBoxService,
                  projectService,
                  extendedFileSystem,
                  commandManager,
                  newProjectWizardSetup,
                  newItemWizardViewModelFactory,
                  newFileValidationFactory,
                  newProjectValidationFactory)
        {
            _newBusinessProjectViewModelFactory = newBusinessProjectViewModelFactory;
        }

        internal NewBusinessProjectViewModel GetViewModelForBusinessProject(BusinessProjectTemplate template)
        {
            var viewModel = _newBusinessProjectViewModelFactory(template.Options);
            // The three workbook flags are copied one by one from the defaults, so they override
            // whatever the factory derived from template.Options.
            var defaultOptions = BusinessWorkbookOptionsHelper.GetDefaultOptions();
            viewModel.WorkbookOptions.AutoSave = defaultOptions.AutoSave;
            viewModel.WorkbookOptions.OpenExcelAtRuntime = defaultOptions.OpenExcelAtRuntime;
            viewModel.WorkbookOptions.CreateNewFile = defaultOptions.CreateNewFile;
            // Advanced workbook options are offered only for a blank template; any non-blank
            // template hides that control.
            viewModel.WorkbookOptions.HideAdvancedOptionControl = !template.IsBlank;

            viewModel.Title = template.NewTemplateTitle;
            viewModel.ProjectDescription = template.ProjectDescription;
            viewModel.TemplateDescription = template.TemplateDescription;
            // Description and TemplateDescription both take the template description, while
            // ProjectDescription is set separately from the template's ProjectDescription.
            viewModel.Description = template.TemplateDescription;

            // A null DefaultName falls back to TemplateName, which then becomes the base for the
            // project name at the default folder.
            var name = template.DefaultName ?? template.TemplateName;
            var location = _newProjectWizardSetup.GetDefaultProjectFolder();
            viewModel.Name = _fileSystemUtils.GetAvailableProjectName(location, name);
            viewModel.Location = location;

            return viewModel;
        }

        internal void UpdateBusinessTemplateOptions(BusinessProjectTemplate template, NewBusinessProjectViewModel viewModel)
        {
            // The destination is the chosen folder joined with the project name, e.g. Location
            // "Projects" and Name "Invoice" give "Projects\Invoice" on Windows.
            template.Destination = Path.Combine(viewModel.Location, viewModel.Name);
            // Replaces the template options with those edited in the dialog, including the three
            // flags seeded from the defaults.
            template.Options = viewModel.WorkbookOptions.GetAsTemplateOptions();
            // The template's ProjectDescription is taken from the view model's
            // ProjectDescription.
            template.ProjectDescription = viewModel.ProjectDescription;
        }

        public void Prompt(BusinessProjectTemplate template)
        {
            var wizardWindow = new NewBusinessProjectWindow{Owner = System.Windows.Application.Current?.MainWindow};
            var viewModel = GetViewModelForBusinessProject(template);
            wizardWindow.DataContext = viewModel;
            // ShowDialog returns a nullable bool, so a null or false result both count as cancel,
            // and on cancel Result is left unchanged.
            if (wizardWindow.ShowDialogAndDisableCommands(_commandManager) == true)
            {
                UpdateBusinessTemplateOptions(template, viewModel);
                template.Result = true;
            }
        }

        /// <summary>
        /// The base-typed overload shows no dialog and returns false; business templates are
        /// handled by the overload above.
        /// </summary>
        public override bool Prompt(UiPath.Studio.Plugin.Workflow.Shared.Project.Templates.ProjectTemplate projectTemplate)
        {
            return false;
        }
    }
}
