/*
 * Stops a Process project from being published when its entry point is missing, then runs the
 * shared pre-publish validation. ValidateAsync first requires the internal project's main path to
 * name an existing file. For development project models only, it also requires the default entry
 * point's location, resolved against the project directory, to exist. Either failure shows the
 * same error box and returns false, and the base checks never run. Only when both checks pass does
 * it hand over to the inherited light (non-heavy) validation.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.ProjectPackager.Publish.Services;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services
{
    /// <summary>
    /// Validation steps that should be executed before publishing a Process project.
    /// Executes all validator services that are available in the .NET standard based workflow design service context.
    /// Second step in the <see cref="ProcessPublishService"/> chain of services.
    /// </summary>
    public class ProcessPublishValidationService : ProjectPublishValidationService, IPublishValidationService
    {
        /// <summary>
        /// All entry-point existence checks and the path joining go through this abstraction
        /// instead of the static file APIs.
        /// </summary>
        private readonly IExtendedFileSystem _fileSystem;

        public ProcessPublishValidationService(IProjectPublishValidator validator,
            IProjectAnalyzerValidator analyzerValidator, IProjectService projectService,
            IProjectPackageManager projectPackageManager,
            Func<IErrorsServicesRepository> errorsServicesRepositoryFactory,
            IWorkflowGovernanceService workflowGovernanceService,
            IMessageBoxService messageBoxService,
            IExtendedFileSystem fileSystem)
            : base(validator, analyzerValidator, projectService, projectPackageManager, errorsServicesRepositoryFactory, workflowGovernanceService, messageBoxService)
        {
            _fileSystem = fileSystem;
        }

        public override Task<bool> ValidateAsync(IWorkflowProjectModel projectModel, ValidationReason reason)
        {
            // A null model gives a null project, which the next condition treats as a missing main
            // path rather than throwing.
            var project = projectModel?.InternalProject;

            if (string.IsNullOrEmpty(project?.MainPath) || !_fileSystem.File.Exists(project.MainPath))
            {
                _messageBoxService.ShowError(strings.Publish_InvalidOrMissingEntryPoint);

                return Task.FromResult(false);
            }

            if (projectModel is DevelopmentProjectModel developmentProject)
            {
                // Only development models expose a default entry point, so other model types skip
                // this second check.
                var entryPointLocation = developmentProject.DefaultEntryPoint?.Location;

                // The location is relative to the project directory: a directory of "Dir" and a
                // location of "Flows\Main.xaml" checks "Dir\Flows\Main.xaml".
                if (string.IsNullOrEmpty(entryPointLocation) || !_fileSystem.File.Exists(_fileSystem.Path.Combine(developmentProject.Directory, entryPointLocation)))
                {
                    _messageBoxService.ShowError(strings.Publish_InvalidOrMissingEntryPoint);

                    return Task.FromResult(false);
                }
            }

            // Light validation, unlike the library and template services, which pass heavy: true.
            return ValidateAsync(projectModel, heavy: false, reason);
        }
    }
}
