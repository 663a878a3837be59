using UiPath.Executor.Debugger.Client.Services;

namespace UiPath.OrchestratorSignalrHub.Client.AccessToken
{
    /// <summary>The access token of the orchestrator that a remote debugging session talks to.</summary>
    public interface IOrchestratorAccessTokenProvider : IAccessTokenProvider
    {
    }
}
