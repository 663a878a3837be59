/*
 * Stands in for the workflow-model cache endpoint and does no work. It reports itself unavailable
 * and its feature flag as disabled with no flag name, accepts every handshake, and never returns a
 * workflow model. Three members exist twice, once public and once as an explicit interface
 * implementation, and both forms behave the same.
 */
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Services;
internal class WorkflowModelCacheProjectEndpointNoOp : IWorkflowModelCacheProjectEndpoint, IIpcHandshake, IUnderFeatureFlag
{
	/// <summary>
	/// Calls through the interface go to the explicit implementation below, so this public one is
	/// reached only through the class type.
	/// </summary>
	public async Task<WorkflowModelDto> GetWorkflowModelsAsync(string workflowPath)
	{
		return null;
	}

	bool IUnderFeatureFlag.IsFeatureFlagEnabled => false;

	string IUnderFeatureFlag.FeatureFlag => null;

	/// <summary>
	/// Returning false tells callers the endpoint cannot serve requests.
	/// </summary>
	public Task<bool> GetIsAvailable()
	{
		return Task.FromResult(result: false);
	}

	public Task<bool> Handshake(UiPath.CoreIpc.Message<UiPath.Studio.Ipc.Shared.HandshakeArgs> m)
	{
		return Task.FromResult(result: true);
	}

	public Task OnConnectionEstablished()
	{
		return Task.CompletedTask;
	}

	public Task<Void> RefreshConnectionStatus()
	{
		return Task.FromResult(new Void());
	}

	Task<WorkflowModelDto> IWorkflowModelCacheProjectEndpoint.GetWorkflowModelsAsync(string workflowPath)
	{
		return Task.FromResult<WorkflowModelDto>(null);
	}

	Task<bool> IIpcHandshake.Handshake(UiPath.CoreIpc.Message<UiPath.Studio.Ipc.Shared.HandshakeArgs> m)
	{
		return Task.FromResult(result: true);
	}

	Task IIpcHandshake.OnConnectionEstablished()
	{
		return Task.CompletedTask;
	}
}
