/*
 * Runs the shared pre-publish validation for workflow projects and turns the outcome into true or
 * false plus error dialogs. The protected ValidateAsync gets a result code from the project
 * publish validator. If that code is a success and governance asks for analysis on publish, the
 * Workflow Analyzer's verdict replaces it. A code that is still a success then goes through the
 * registered before-publish steps in order, stopping at the first result that is not true. Each
 * remaining failure code maps to one message and false. Subclasses choose the heavy flag and can
 * add their own checks before delegating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Components;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Models;
using static UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.ExceptionMessages;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.ProjectPackager.Publish.Services;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services
{
    /// <summary>
    /// Base validation steps class for all projects that needs to be executed before publishing a .NET based Studio project.
    /// Executes all validator services that are available in the .NET standard based workflow design service context.
    /// It is the base service for all other concrete chain services: <see cref="TemplatePublishService"/>, <see cref="ProcessPublishService"/> and <see cref="LibraryPublishService"/>.
    /// </summary>
    public class ProjectPublishValidationService : IPublishValidationService
    {
        protected readonly IProjectPublishValidator _validator;
        protected readonly IProjectAnalyzerValidator _analyzerValidator;
        protected readonly IProjectService _projectService;
        protected readonly IProjectPackageManager _projectPackageManager;
        /// <summary>
        /// Created once in the constructor from the injected factory; the calls that focus errors
        /// use a null-conditional operator, so a null repository only skips that step.
        /// </summary>
        protected readonly IErrorsServicesRepository _errorsServicesRepository;
        protected readonly IWorkflowGovernanceService _workflowGovernanceService;
        protected readonly IMessageBoxService _messageBoxService;

        public ProjectPublishValidationService(IProjectPublishValidator validator,
            IProjectAnalyzerValidator analyzerValidator, IProjectService projectService,
            IProjectPackageManager projectPackageManager, Func<IErrorsServicesRepository> errorsServicesRepositoryFactory,
            IWorkflowGovernanceService workflowGovernanceService, IMessageBoxService messageBoxService)
        {
            _validator = validator;
            _analyzerValidator = analyzerValidator;
            _projectService = projectService;
            _projectPackageManager = projectPackageManager;
            _errorsServicesRepository = errorsServicesRepositoryFactory();
            _workflowGovernanceService = workflowGovernanceService;
            _messageBoxService = messageBoxService;
        }
        /// <summary>
        /// Default entry point for types that do not override it; it uses light project validation.
        /// </summary>
        public virtual Task<bool> ValidateAsync(IWorkflowProjectModel projectModel, ValidationReason reason)
        {
            return ValidateAsync(projectModel, heavy: false, reason);
        }

        /// <summary>
        /// Validates the project, using heavy project validation if <paramref name="heavy"/> value is true.
        /// Then performs Workflow Analyzer validation when required by governance and all <see cref="IBeforePublishValidationStep"/> external validation steps.
        /// </summary>
        protected async Task<bool> ValidateAsync(IWorkflowProjectModel projectModel, bool heavy, ValidationReason reason)
        {
            // Passed on even when null: the validator reports a null project as
            // ProjectNameIsNullOrEmpty, unless the project is read-only, which is checked first.
            var project = projectModel?.InternalProject;
            var projectValidationResult = await _validator.ValidateAsync(project, heavy, reason);

            // The analyzer runs only after the project checks succeeded and the governance flag is
            // on; its outcome overwrites the code, so an invalid analysis becomes
            // ProjectValidationAnalyzerError.
            if (projectValidationResult == PublishProjectErrors.Success && _workflowGovernanceService.AnalyzeOnPublish.Value)
            {
                var workflowAnalyzerResult = await _analyzerValidator.ValidateAsync(reason);
                projectValidationResult = workflowAnalyzerResult.IsValid ?
                    PublishProjectErrors.Success :
                    PublishProjectErrors.ProjectValidationAnalyzerError;
            }

            // External steps run only on success; a step's error text is shown if it has any, and
            // a failed step returns false here before the switch, so no second dialog appears.
            if (projectValidationResult == PublishProjectErrors.Success)
            {
                var externalValidationResult = await ExecuteExternalValidations(projectModel.InternalProject);
                if (!string.IsNullOrEmpty(externalValidationResult.Error))
                {
                    _messageBoxService.Error(externalValidationResult.Error).WithDetails(externalValidationResult.ErrorDetails).Show();
                }
                // Any result other than true stops the publish.
                if (externalValidationResult.Result != true)
                {
                    return false;
                }
            }

            // Maps the code to a dialog; Success and any code not listed fall to default and
            // return true.
            switch (projectValidationResult)
            {
                case PublishProjectErrors.ProjectNameIsNullOrEmpty:
                    _messageBoxService.ShowError(UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.strings.ProjectPublish_ProjectNameIsEmpty);
                    return false;
                case PublishProjectErrors.ProjectNameIsTooLong:
                    _messageBoxService.ShowError(
                        string.Format(UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.strings.ProjectPublish_ProjectNameIsTooLong, ProjectPublishValidator.MaxProjectNameLength));
                    return false;
                // The user already chose to cancel, so no message is shown.
                case PublishProjectErrors.ProjectValidationCancelled: //Project validation was cancelled by user
                    return false;
                case PublishProjectErrors.ProjectValidationError:
                    _messageBoxService.ShowError(Shared.LocalizationResources.strings.ProjectPublish_InvalidFiles);
                    // After the dialog, the repository is asked to focus its errors.
                    _errorsServicesRepository?.FocusErrors();
                    return false;
                case PublishProjectErrors.ProjectValidationAnalyzerError:
                    _messageBoxService.ShowError(Shared.LocalizationResources.strings.ProjectPublish_WFAnalyzerErrors);
                    _errorsServicesRepository?.FocusErrors();
                    return false;
                case PublishProjectErrors.ProjectIsReadOnly:
                    _messageBoxService.ShowError(CannotEditProject);
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs every registered before-publish step in order and returns the first result that is
        /// not true, or a success result when all pass or none are registered. Files is lazy, so
        /// the package source paths are computed only if a step reads them, and the value is reused
        /// for later steps. Only UI steps get a new Header: with two UI steps the total is 2 + 1 =
        /// 3, and they are numbered 1 and 2. A non-UI step sees whatever Header an earlier step
        /// left.
        /// </summary>
        protected virtual async Task<IBeforePublishValidationResult> ExecuteExternalValidations(IWorkflowProject project)
        {
            var args = new BeforePublishValidationArgs()
            {
                //lazily compute files as the validation steps are executed
                Files = new System.Lazy<IReadOnlyCollection<string>>(() => GetPublishedFiles(project))
            };
            // ToList takes the steps once, so counting and executing walk the same list.
            var projectValidationSteps = _projectService.EnumerateRegisteredServices<IBeforePublishValidationStep>().ToList();
            var uiPublishSteps = projectValidationSteps.Where(v => v.HasUI).Count() + 1;
            var uiStepindex = 0;

            foreach (var validationStep in projectValidationSteps)
            {
                if (validationStep.HasUI)
                {
                    uiStepindex++;
                    args.Header = string.Format(App.Desktop.LocalizationResources.strings.PublishWindow_ValidationStepHeaderFormat,
                        uiStepindex, uiPublishSteps, validationStep.DisplayName);
                }
                // Steps are awaited one at a time and all share the same args object.
                var result = await validationStep.Execute(args);
                if (result.Result != true)
                {
                    return result;
                }
            }

            return new BeforePublishValidationResult() { Result = true };
        }

        private IReadOnlyCollection<string> GetPublishedFiles(IWorkflowProject workflowProject)
        {
            // Passes null as the second argument and turns the paths into a list, so the lazy
            // value holds a fixed collection.
            return _projectPackageManager
               .GetSourceFilePaths(workflowProject, null)
               .ToList();
        }
    }
}
