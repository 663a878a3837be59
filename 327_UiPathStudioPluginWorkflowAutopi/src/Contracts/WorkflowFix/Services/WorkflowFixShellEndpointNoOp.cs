using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Services;

/// <summary>
/// The endpoint registered while the workflow fix is off: never available, it suggests and applies nothing.
/// </summary>
public class WorkflowFixShellEndpointNoOp : IWorkflowFixShellEndpoint
{
    public bool IsAvailable => false;

#pragma warning disable CS0067
    public event EventHandler<EventArgs> AvailabilityChanged;
#pragma warning restore CS0067

    public Task<bool> ApplySuggestion(WorkflowFixResponseModel fixSuggestion, ErrorSource originalErrorSource) => Task.FromResult(false);

    public Task<WorkflowFixResponseModel> GetFixSuggestion(string workflowFilePath, List<string> errors, CancellationToken ct = default) =>
        Task.FromResult<WorkflowFixResponseModel>(null);
}
