using UiPath.OrchestratorSignalrHub.Client.AccessToken;
using UiPath.Service.Api;

namespace UiPath.RemoteAgent.Packager.Services;

/// <summary>
/// Provides <see cref="IOrchestratorAccessTokenProvider"/> implementation for the Solution Packager.
/// </summary>
public class SolutionPackagerAccessTokenProvider : AccessTokenProvider
{
    /// <summary>
    /// All behaviour comes from the base AccessTokenProvider; this type only gives the packager its
    /// own registrable name.
    /// </summary>
    public SolutionPackagerAccessTokenProvider(UiPath.Service.Api.IStudioAgentOperations studioOperations, IMasterJobIdProvider masterJobIdProvider)
        : base(studioOperations, masterJobIdProvider)
    {
    }
}
