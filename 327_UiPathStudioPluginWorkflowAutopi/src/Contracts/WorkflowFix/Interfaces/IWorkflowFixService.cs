using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;

/// <summary>
/// Asks for a fix of a workflow's errors and applies an accepted fix.
/// </summary>
public interface IWorkflowFixService : IWithObservableAvailability
{
    Task<bool> ApplySuggestion(WorkflowFixResponseModel fixSuggestion, ErrorSource originalErrorSource);

    Task<WorkflowFixResponseModel> GetFixSuggestion(string workflowFilePath, List<string> errors, CancellationToken ct = default);
}

/// <summary>
/// The shell process's side of the workflow fix: it forwards the calls to the project process.
/// </summary>
public interface IWorkflowFixShellEndpoint : IWorkflowFixService
{
}

/// <summary>
/// The project process's side of the workflow fix.
/// </summary>
public interface IWorkflowFixProjectEndpoint : IWorkflowFixService
{
    Task<bool> GetIsAvailable();
}
