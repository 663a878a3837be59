/*
 * Validates a test publish. It first requires at least one test case file whose editing status is
 * Published, and shows an error and returns false when there is none. Otherwise it runs the
 * inherited process validation, which receives the same dependencies.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Services;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using static UiPath.Studio.Plugin.Workflow.Contracts.Project.WorkflowProjectModelExtensions;

namespace UiPath.Studio.Plugin.Workflow.Publish.Services
{
    public class TestsPublishValidationService : ProcessPublishValidationService
    {
        public TestsPublishValidationService(IProjectPublishValidator validator,
            IProjectAnalyzerValidator analyzerValidator,
            IProjectService projectService,
            IProjectPackageManager projectPackageManager,
            System.Func<IErrorsServicesRepository> errorsServicesRepositoryFactory,
            IWorkflowGovernanceService workflowGovernanceService,
            IMessageBoxService messageBoxService,
            IExtendedFileSystem fileSystem)
            : base(validator,
                  analyzerValidator,
                  projectService,
                  projectPackageManager,
                  errorsServicesRepositoryFactory,
                  workflowGovernanceService,
                  messageBoxService,
                  fileSystem)
        { }

        /// <summary>
        /// Replaces the base entry point so the test case check always comes before any inherited
        /// validation.
        /// </summary>
        public override Task<bool> ValidateAsync(IWorkflowProjectModel projectModel, ValidationReason reason)
        {
            // The null-conditional chain yields null for a null model or file list, and comparing
            // to true turns that into false. Missing data therefore counts as no publishable
            // tests.
            var hasPublishableTests = projectModel?.GetAllFileInfo<TestCaseFileInfo>()?
                .Any(fi => fi.EditingStatus == EditingStatus.Published) == true;

            if (!hasPublishableTests)
            {
                // The message box field comes from the base class. The task completes at once with
                // false, and no further validation runs.
                _messageBoxService.ShowError(Shared.LocalizationResources.strings.ProjectPublish_NoPublishableTests);
                return Task.FromResult(false);
            }

            // Hands over to the base overload that takes an extra flag, passed as false here.
            return ValidateAsync(projectModel, false, reason);
        }
    }
}
