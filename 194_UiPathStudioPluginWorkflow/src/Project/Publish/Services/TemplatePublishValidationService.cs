using System;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.ProjectPackager.Publish.Services;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services
{
    /// <summary>
    /// Validation steps that should be executed before publishing a Template project.
    /// Executes all validator services that are available in the .NET standard based workflow design service context.
    /// Second step in the <see cref="TemplatePublishService"/> chain of services.
    /// </summary>
    public class TemplatePublishValidationService : ProjectPublishValidationService, IPublishValidationService
    {
        public TemplatePublishValidationService(IProjectPublishValidator validator,
            IProjectAnalyzerValidator analyzerValidator, IProjectService projectService,
            IProjectPackageManager projectPackageManager,
            Func<IErrorsServicesRepository> errorsServicesRepositoryFactory,
            IWorkflowGovernanceService workflowGovernanceService,
            IMessageBoxService messageBoxService)
            : base(validator, analyzerValidator, projectService, projectPackageManager, errorsServicesRepositoryFactory, workflowGovernanceService, messageBoxService)
        {
        }

        /// <summary>
        /// Template projects always use heavy validation.
        /// </summary>
        public override Task<bool> ValidateAsync(IWorkflowProjectModel projectModel, ValidationReason reason)
        {
            return ValidateAsync(projectModel, heavy: true, reason);
        }
    }
}
