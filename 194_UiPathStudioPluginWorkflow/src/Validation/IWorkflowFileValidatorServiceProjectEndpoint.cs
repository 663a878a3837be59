/*
 * Takes the same request as the file validator service, but the ItemValidationResult comes back
 * wrapped in JsonValue.
 */
using UiPath.Studio.Contracts;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Validation;

public interface IWorkflowFileValidatorServiceProjectEndpoint
{
    Task<JsonValue<ItemValidationResult>> Validate(string path, ValidationSettings validationSettings, CancellationToken cancellationToken);
}
