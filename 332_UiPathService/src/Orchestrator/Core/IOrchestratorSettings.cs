namespace UiPath.Service.Orchestrator.Core
{
    /// <summary>
    /// What the server told the robot about itself when it connected.
    /// </summary>
    public interface IOrchestratorSettings
    {
        string ConfigurationUrl { get; }
        bool IsOrchestratorCommunityEdition { get; }
        IPersistentLogSettings PersistentLogSettings { get; }
    }

    /// <summary>
    /// Hands out an access token for a scope, fetched again when refresh is asked for.
    /// </summary>
    public interface IAccessTokenProvider
    {
        Task<string> GetAccessToken(string scope, bool refresh = false, CancellationToken ct = default);
    }

    /// <summary>
    /// The robot's calls to the server.
    /// </summary>
    public interface IOrchestratorClient
    {
        Task<string> GetUserAuthenticationTokenAsync(Guid robotKey, CancellationToken ct = default);
    }
}
