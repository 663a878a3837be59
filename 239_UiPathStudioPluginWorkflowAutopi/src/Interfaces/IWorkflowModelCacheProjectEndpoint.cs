using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

/// <summary>
/// The project process's cache of workflow models (arguments and outline per workflow file).
/// </summary>
public interface IWorkflowModelCacheProjectEndpoint : IIpcHandshake
{
    Task<WorkflowModelDto> GetWorkflowModelsAsync(string workflowPath);

    Task<bool> GetIsAvailable();

    Task<Void> RefreshConnectionStatus();
}
