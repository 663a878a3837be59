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
        /// <summary>
        /// The server's settings for this robot, read when the client connected.
        /// </summary>
        IOrchestratorSettings Settings { get; }

        OrchestratorFeatures Features { get; }

        Task ConnectAsync(CancellationToken ct);

        Task DisconnectAsync(CancellationToken ct);

        /// <summary>
        /// Tells the server that the robot is alive; false when the server no longer knows this machine.
        /// </summary>
        Task<bool> HeartbeatAsync(CancellationToken ct);

        Task SubmitLogsWithMachineToken(IEnumerable<string> logs, CancellationToken ct);

        Task SubmitLogsWithRobotKey(IEnumerable<string> logs, Guid robotKey, CancellationToken ct);

        Task<string> GetUserAuthenticationTokenAsync(Guid robotKey, CancellationToken ct = default);

        /// <summary>The processes that the server publishes to this robot.</summary>
        Task<IReadOnlyCollection<UiPath.Models.PublishedProcess>> GetProcessesAsync(CancellationToken ct = default);

        /// <summary>The server's access token of the robot for the scope.</summary>
        Task<string> GetAccessTokenAsync(string scope, CancellationToken ct = default);

        /// <summary>
        /// Sends a zip of a job's screenshots for the robot.
        /// </summary>
        Task UploadScreenshotsAsync(System.IO.Stream zip, string robotIdentifier, Guid jobId, CancellationToken ct = default);
    }
}
