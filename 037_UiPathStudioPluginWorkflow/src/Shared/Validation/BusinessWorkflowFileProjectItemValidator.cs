/*
 * Validates a project item only when its current location is the project's entry point, and passes
 * that location to the shared file validator service.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Validation;

internal sealed class BusinessWorkflowFileProjectItemValidator : BaseValidator
{
    private readonly string _projectEntryPoint;

    public BusinessWorkflowFileProjectItemValidator(IProjectItem projectItem, IProjectFileValidatorService projectFileValidatorService, string projectEntryPoint)
        : base(projectItem.Name, () => projectItem.Location, projectFileValidatorService)
    {
        _projectEntryPoint = projectEntryPoint;
    }

    /// <summary>
    /// This is plain string equality, so differences in case or in path separators make it false.
    /// </summary>
    public override bool CanValidate(ValidationSettings validationSettings) => _projectEntryPoint == Location;

    /// <summary>
    /// It does not call CanValidate itself, so it validates whatever path Location currently
    /// returns.
    /// </summary>
    public override Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        return _projectFileValidatorService.Validate(Location, validationSettings, cancellationToken);
    }
}
