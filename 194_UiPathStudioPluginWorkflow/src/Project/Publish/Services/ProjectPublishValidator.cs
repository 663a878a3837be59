/*
 * Produces one PublishProjectErrors code for a project about to be published, checking in a fixed
 * order: edit permission, then the name, then full project validation. Each check returns as soon
 * as it fails. A read-only project is therefore reported as read-only even if its name is also
 * invalid, and the project validation service runs only after the quicker checks pass. The heavy
 * flag becomes the validation settings' heavy mode.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Models;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services
{
    /// <inheritdoc cref="IProjectPublishValidator"/>
    public class ProjectPublishValidator : IProjectPublishValidator
    {
        /// <summary>
        /// Inclusive bound: a 100-character name passes and a 101-character name is rejected; the
        /// same value fills the error message.
        /// </summary>
        public const int MaxProjectNameLength = 100;
        
        private readonly IProjectValidationService _projectValidationService;
        private readonly IApplicationStateService _applicationStateService;

        public ProjectPublishValidator(IProjectValidationService projectValidationService, IApplicationStateService applicationStateService)
        {
            _projectValidationService = projectValidationService;
            _applicationStateService = applicationStateService;
        }

        public async Task<PublishProjectErrors> ValidateAsync(IWorkflowProject project, bool heavy, ValidationReason reason)
        {
            if (!_applicationStateService.CanEditProject())
            {
                return PublishProjectErrors.ProjectIsReadOnly;
            }

            var projectNameValidationResult = ValidateName(project);
            if (projectNameValidationResult != PublishProjectErrors.Success)
            {
                return projectNameValidationResult;
            }

            var validationResult = await _projectValidationService.ValidateProjectAsync(new ValidationSettings() { IsHeavyValidation = heavy });
            // The status comes from Item1 of the returned tuple; InvalidProject and Error both map
            // to the generic validation error, Cancelled to its own code, and any other status
            // counts as success.
            switch (validationResult.Item1.ValidationOperationStatus)
            {
                case ValidationOperationStatus.InvalidProject:
                case ValidationOperationStatus.Error:
                    return PublishProjectErrors.ProjectValidationError;
                case ValidationOperationStatus.Cancelled:
                    return PublishProjectErrors.ProjectValidationCancelled;
            }

            return PublishProjectErrors.Success;
        }

        private PublishProjectErrors ValidateName(IWorkflowProject project)
        {
            // A null project and a null or empty name both give the empty-name code.
            if (string.IsNullOrEmpty(project?.Name))
            {
                return PublishProjectErrors.ProjectNameIsNullOrEmpty;
            }

            if (project.Name.Length > MaxProjectNameLength)
            {
                return PublishProjectErrors.ProjectNameIsTooLong;
            }

            return PublishProjectErrors.Success;
        }
    }
}
