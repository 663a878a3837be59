/*
 * Shows the new-template wizard for a CustomProjectTemplate and copies the edited values back into
 * it. Prompt first rejects any other template type. It then builds a NewTemplateViewModel whose
 * titles come from localized strings and whose fields are prefilled from the template. The dialog
 * runs modally with commands disabled, and afterwards the view model's UserConfirmedSelection flag
 * decides whether the fields are copied back. Result is set either way.
 */
using System;
using System.IO.Abstractions;
using System.Windows;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard;
using UiPath.Studio.Shared.MVVM.Commands.Interfaces;

namespace UiPath.Studio.Plugin.Workflow
{
    public class CustomProjectTemplatePrompt : ICustomProjectTemplatePrompt, IPrompter
    {
        private readonly ICommandManager _commandManager;
        private readonly IPathConstants _pathConstants;
        private readonly IFileSystem _fileSystem;
        private readonly IMessageBoxService _messageBoxService;

        public CustomProjectTemplatePrompt(
            ICommandManager commandManager,
            IPathConstants pathConstants,
            IFileSystem fileSystem,
            IMessageBoxService messageBoxService)
        {
            _commandManager = commandManager;
            _pathConstants = pathConstants;
            _fileSystem = fileSystem;
            _messageBoxService = messageBoxService;
        }

        public void Prompt(ProjectTemplate projectTemplate)
        {
            // Any other ProjectTemplate subtype, or a null template, throws NotSupportedException
            // before any UI is created.
            if (!(projectTemplate is CustomProjectTemplate))
            {
                throw new NotSupportedException();
            }

            var viewModel = new NewTemplateViewModel(_pathConstants, _fileSystem, _messageBoxService)
            {
                DialogTitle = LocalizationResources.strings.NewTemplateWizardTitle,
                Title = LocalizationResources.strings.NewTemplateTitle,
                TemplateDescription = LocalizationResources.strings.NewTemplateDescription,
                Description = projectTemplate.ProjectDescription,
                IconUri = projectTemplate.IconKey,
                Label = projectTemplate.TemplateLabel,
                DefaultDescription = projectTemplate.ProjectDescription,
                DefaultProjectName = projectTemplate.DefaultName
            };
            var name = projectTemplate.TemplateName;
            viewModel.Name = name;

            // The dialog's return value is ignored; confirmation is read only from
            // viewModel.UserConfirmedSelection.
            new NewTemplateWizardWindow(viewModel) { Owner = System.Windows.Application.Current?.MainWindow }.ShowDialogAndDisableCommands(_commandManager);
            if (viewModel.UserConfirmedSelection)
            {
                projectTemplate.TemplateName = viewModel.Name;
                projectTemplate.ProjectDescription = viewModel.DefaultDescription;
                projectTemplate.DefaultName = viewModel.DefaultProjectName;
                projectTemplate.TemplateDescription = viewModel.Description;
            }
            // Result is assigned on both paths, so cancelling sets it to false rather than leaving
            // the earlier value.
            projectTemplate.Result = viewModel.UserConfirmedSelection;
        }
    }
}
