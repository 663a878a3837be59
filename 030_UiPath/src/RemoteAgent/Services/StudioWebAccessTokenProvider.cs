/*
 * Supplies access tokens for Studio Web calls, requesting the Studio Web backend, type cache and
 * identity server API scopes.
 */
using UiPath.RemoteDebugging.Agent.Services;
using UiPath.RemoteDebugging.Agent.SignalR;
using UiPath.Service.Api;

namespace UiPath.RemoteAgent.Services
{
    public class StudioWebAccessTokenProvider : AgentAccessTokenProvider, IStudioWebAccessTokenProvider
    {
        public StudioWebAccessTokenProvider(IStudioAgentOperations studioOperations) : base(studioOperations) { }

        /// <summary>
        /// Each token request carries the refresh flag and the master job id held by the base
        /// provider.
        /// </summary>
        protected override GetAccessTokenStudioArgs CreateGetAccessTokenStudioArgs(bool shouldRefresh) =>
            new()
            {
                Refresh = shouldRefresh,
                Scope = "StudioWebBackend StudioWebTypeCacheService IdentityServerApi",
                MasterJobId = _masterJobId,
            };
    }
}
