/*
 * Validates a project item when its current location has a workflow extension, handing the path to
 * the shared file validator service.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Shared.Validation;

public sealed class WorkflowFileProjectItemValidator : BaseValidator
{
    public WorkflowFileProjectItemValidator(IProjectItem projectItem, IProjectFileValidatorService projectFileValidatorService)
        : base(projectItem.Name, () => projectItem.Location, projectFileValidatorService)
    {
    }

    /// <summary>
    /// A null location gives false instead of calling the extension check.
    /// </summary>
    public override bool CanValidate(ValidationSettings validationSettings) => Location?.HasWorkflowExtension() ?? false;

    /// <summary>
    /// It does not recheck CanValidate, so callers decide whether to validate.
    /// </summary>
    public override Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        return _projectFileValidatorService.Validate(Location, validationSettings, cancellationToken);
    }
}
