/*
 * Specializes the shared import flow for test cases. It supplies the dialog title and failure
 * texts, records an imported file as a test case in the current workflow project, and saves the
 * project in a separate post-processing step. Importing is allowed only while the application
 * state permits editing the project, whatever item is targeted.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Service;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Project.ProjectData.Metadata;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class ImportTestCaseService : ImportServiceBase
    {
        private readonly IApplicationStateService _applicationStateService;

        public ImportTestCaseService(
            IProjectService projectService,
            IProjectUIService projectUiService,
            IExtendedFileSystem extendedFileSystem,
            IMessageBoxService messageBoxService,
            IDialogService dialogService,
            IXamlMigrationServiceProxy migrationServiceProxy,
            IApplicationStateService applicationStateService)
            : base(projectService, projectUiService, extendedFileSystem, messageBoxService, dialogService, migrationServiceProxy)
        {
            _applicationStateService = applicationStateService;
        }

        protected override string OpenDialogTitle { get; } = LocalizationResources.strings.ImportTestCases_Dialog_Title;

        protected override string InvalidImportWarning { get; } =
            LocalizationResources.strings.ImportTestCases_WillNotImportTestCases;

        protected override string ImportFailureTitle { get; } =
            LocalizationResources.strings.ImportTestCases_FailedToImportTestCases_Title;

        protected override string ImportFailureDescription { get; } =
            LocalizationResources.strings.ImportTestCases_FailedToImportTestCases_Description;


        protected override void ProcessItem(string fileName)
        {
            // Assumes the current project is a WorkflowProjectModel; any other project type makes
            // this cast throw InvalidCastException.
            var project = (WorkflowProjectModel)_projectService.CurrentProject;
            // The entry is stored relative to the project directory rather than as the absolute
            // path that was picked.
            var relativeFilePath = fileName.GetPathRelativeTo(project.Directory);
            // Only a file-info entry is added to the project model here; the change is written to
            // disk by PostProcess.
            project.AddFileInfo(new TestCaseFileInfo(relativeFilePath));
        }

        protected override System.Threading.Tasks.Task PostProcess()
        {
            // A single save persists every entry that ProcessItem added to the current project.
            return _projectService.SaveAsync(_projectService.CurrentProject);
        }

        public override bool CanImport(IProjectItem projectItem)
        {
            // The projectItem argument is not consulted; only the global edit permission decides.
            return _applicationStateService.CanEditProject();
        }
    }
}
