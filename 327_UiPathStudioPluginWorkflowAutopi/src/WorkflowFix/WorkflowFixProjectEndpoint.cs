/*
 * Exposes IWorkflowFixService through the two-way project endpoint base. Each call is passed
 * straight to the service, and the service's availability changes are raised again as this
 * endpoint's own event.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Models;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix;

internal sealed class WorkflowFixProjectEndpoint
    : TwoWayProjectEndpointBase<IWorkflowFixShellEndpoint>, IWorkflowFixProjectEndpoint
{
    private readonly IWorkflowFixService _workflowFixService;
    public event EventHandler<EventArgs>? AvailabilityChanged;

    public WorkflowFixProjectEndpoint(IWorkflowFixService workflowFixService)
    {
        _workflowFixService = workflowFixService;
        workflowFixService.AvailabilityChanged += WorkflowFixService_AvailabilityChanged;
    }

    /// <summary>
    /// Reads the service every time rather than caching, so it always reflects the current
    /// availability.
    /// </summary>
    public bool IsAvailable => _workflowFixService.IsAvailable;

    public async Task<bool> ApplySuggestion(WorkflowFixResponseModel fixSuggestion, ErrorSource originalErrorSource)
    {
        return await _workflowFixService.ApplySuggestion(fixSuggestion, originalErrorSource);
    }

    public async Task<WorkflowFixResponseModel> GetFixSuggestion(string workflowFilePath, List<string> errors, CancellationToken ct = default)
    {
        return await _workflowFixService.GetFixSuggestion(workflowFilePath, errors, ct);
    }

    public Task<bool> GetIsAvailable()
    {
        // Wraps the synchronous availability value in a completed task to match the asynchronous
        // member.
        return Task.FromResult(IsAvailable);
    }

    private void WorkflowFixService_AvailabilityChanged(object? sender, EventArgs e)
    {
        // The event is raised again with this endpoint as the sender and empty arguments, so the
        // service's own sender and arguments are not passed on.
        AvailabilityChanged?.Invoke(this, EventArgs.Empty);
    }
}
