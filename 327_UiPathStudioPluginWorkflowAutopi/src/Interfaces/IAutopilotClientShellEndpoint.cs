/*
 * Declares a shell endpoint that sends a workflow generation request, returns a string response
 * and is notified of connection changes.
 */
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowGeneration.Models;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;

public interface IAutopilotClientShellEndpoint
{
    Task<string> RequestAsync(WorkflowGenerationRequestModel request, CancellationToken cancellationToken);
    Task<Void> NotifyConnectionChanged();
}
