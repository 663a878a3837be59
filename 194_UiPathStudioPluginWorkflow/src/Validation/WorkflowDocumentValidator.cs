/*
 * Validates an open persistable document by its file path. It accepts any settings and delegates
 * the whole check to the shared project file validator, giving the base the item's display name
 * and a delegate that reads its current file path.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Validation;

public sealed class WorkflowDocumentValidator : BaseValidator
{
    public WorkflowDocumentValidator(IPersistableItem persistableItem, IProjectFileValidatorService projectFileValidatorService)
    : base(persistableItem.DisplayName, () => persistableItem.FilePath, projectFileValidatorService) { }

    public override bool CanValidate(ValidationSettings validationSettings) => true;

    public override Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        // The result, including any error publishing, comes entirely from the shared file
        // validator service.
        return _projectFileValidatorService.Validate(Location, validationSettings, cancellationToken);
    }
}
