/*
 * Shell-side caller of the project endpoint. Validate runs that endpoint's Validate through the
 * base class's RemoteExecute, using the project process controller given to the base, and unwraps
 * the returned JsonValue into an ItemValidationResult.
 */
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Validation;

public sealed class WorkflowFileValidatorServiceShellEndpoint :
    OneWayShellEndpointBase<IWorkflowFileValidatorServiceProjectEndpoint>, IProjectFileValidatorServiceShellEndpoint
{
    public WorkflowFileValidatorServiceShellEndpoint(IProjectProcessController projectProcessController)
        : base(projectProcessController) { }

    public async Task<ItemValidationResult> Validate(string path, ValidationSettings validationSettings,
        CancellationToken cancellationToken)
        => (await RemoteExecute(s => s.Validate(path, validationSettings, cancellationToken))).Unwrap();
}
