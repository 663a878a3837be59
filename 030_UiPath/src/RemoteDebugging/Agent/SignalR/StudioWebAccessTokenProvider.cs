/*
 * Supplies the token request arguments that the base provider uses, asking for the Studio Web
 * backend and type cache scopes. Each request is tagged with the master job id, which
 * SetMasterJobId must set before tokens are requested.
 */
using System;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Service.Api;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class StudioWebAccessTokenProvider : AccessTokenProvider, IStudioWebAccessTokenProvider
{
    private Guid _masterJobId;

    public StudioWebAccessTokenProvider(IStudioAgentOperations studioOperations)
    : base(studioOperations)
    {
    }

    public void SetMasterJobId(Guid masterJobId) => _masterJobId = masterJobId;

    protected override GetAccessTokenStudioArgs CreateGetAccessTokenStudioArgs(bool shouldRefresh)
    {
        return new GetAccessTokenStudioArgs
        {
            Refresh = shouldRefresh,
            Scope = "StudioWebBackend StudioWebTypeCacheService",
            MasterJobId = _masterJobId,
        };
    }
}
