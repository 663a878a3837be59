/*
 * Serves file validation on the project-side IPC endpoint. It forwards path, settings and token
 * unchanged to the workflow file validator service and wraps the awaited result in a JsonValue.
 */
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Project.Contracts.Ipc;

namespace UiPath.Studio.Plugin.Workflow.Validation;

internal sealed class WorkflowFileValidatorServiceProjectEndpoint : OneWayProjectEndpointBase,
    IWorkflowFileValidatorServiceProjectEndpoint
{
    private readonly IWorkflowFileValidatorService _workflowFileValidatorService;

    public WorkflowFileValidatorServiceProjectEndpoint(IWorkflowFileValidatorService workflowFileValidatorService)
        => _workflowFileValidatorService = workflowFileValidatorService;

    /// <summary>
    /// The returned JsonValue is what the shell endpoint unwraps on the other side.
    /// </summary>
    public async Task<JsonValue<ItemValidationResult>> Validate(string path, ValidationSettings validationSettings,
        CancellationToken cancellationToken)
        => JsonValueFactory.Create(
            await _workflowFileValidatorService.ValidateFileAsync(path, validationSettings, cancellationToken));
}
