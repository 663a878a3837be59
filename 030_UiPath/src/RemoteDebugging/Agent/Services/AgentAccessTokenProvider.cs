/*
 * Supplies agent-side access tokens by extending AccessTokenProvider so that each token request
 * built by the base class also carries the master job id stored through SetMasterJobId.
 */
using System;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteAgent.Services;
using UiPath.Service.Api;

namespace UiPath.RemoteDebugging.Agent.Services;

public class AgentAccessTokenProvider : AccessTokenProvider, IAgentAccessTokenProvider
{
    protected Guid _masterJobId;

    public AgentAccessTokenProvider(IStudioAgentOperations studioOperations) : base(studioOperations)
    {
    }

    public void SetMasterJobId(Guid masterJobId)
    {
        _masterJobId = masterJobId;
    }

    protected override GetAccessTokenStudioArgs CreateGetAccessTokenStudioArgs(bool shouldRefresh)
    {
        var argsSlim = base.CreateGetAccessTokenStudioArgs(shouldRefresh);
        // The stored id is Guid.Empty until SetMasterJobId has run.
        argsSlim.MasterJobId = _masterJobId;
        return argsSlim;
    }
}
