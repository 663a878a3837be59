using System;
using UiPath.Project;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.Document;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Plugin.Workflow.QA.NewItemWizard
{
    /// <summary>
    /// Asks for a new test case: the workflow template prompt's name and location, shown in the test case wizard,
    /// whose test data file, sheet and mock choice go to the test case template when the user confirms.
    /// </summary>
    public class NewTestCaseTemplatePrompt : TemplatePrompt
    {
        public NewTestCaseTemplatePrompt(IMessageBoxService messageBoxService, IProjectService projectService, IExtendedFileSystem extendedFileSystem,
            UiPath.Studio.Shared.MVVM.Commands.Interfaces.ICommandManager commandManager, INewProjectWizardSetup newProjectWizardSetup,
            Func<string, NewTestCaseWizardViewModel> newTestCaseWizardViewModelFactory, Func<NewFileValidationRules> newFileValidationFactory,
            Func<NewProjectValidationRules> newProjectValidationFactory)
            : base(messageBoxService, projectService, extendedFileSystem, commandManager, newProjectWizardSetup,
                location => newTestCaseWizardViewModelFactory(location), newFileValidationFactory, newProjectValidationFactory)
        {
        }

        public override BaseWindow GetViewForWorkflowTemplate(NewItemWizardViewModel viewModel) => new NewTestCaseWizardView(viewModel);

        protected override void SetWorkflowTemplateResult(PromptableWorkflowTemplate workflowTemplate, NewItemWizardViewModel model)
        {
            base.SetWorkflowTemplateResult(workflowTemplate, model);

            if (model.UserConfirmedSelection && workflowTemplate is PromptableTestCaseTemplate testCaseTemplate
                && model is NewTestCaseWizardViewModel testCaseModel)
            {
                testCaseTemplate.DataVariationFilePath = string.IsNullOrEmpty(testCaseModel.VariationFile) ? null : testCaseModel.VariationFileFullPath;
                testCaseTemplate.SelectedSheet = testCaseModel.SelectedSheet;
                testCaseTemplate.CreateMock = testCaseModel.CreateMock;
            }
        }
    }
}
