namespace UiPath.Service.Orchestrator.Core;

/// <summary>
/// The server's log settings for this robot.
/// </summary>
public sealed class PersistentLogSettings : IPersistentLogSettings
{
    public string LogsDatabaseKey { get; set; }
    public int LogsMaxBatchSize { get; set; } = 100;
    public TimeSpan LogsFlushInterval { get; set; } = TimeSpan.FromSeconds(1);
}

/// <summary>
/// The server's settings for this robot, read when the client connects.
/// </summary>
public sealed class OrchestratorSettings : IOrchestratorSettings
{
    public string ConfigurationUrl { get; set; }
    public bool IsOrchestratorCommunityEdition { get; set; }
    public PersistentLogSettings PersistentLogSettings { get; set; } = new();
    IPersistentLogSettings IOrchestratorSettings.PersistentLogSettings => PersistentLogSettings;
    public OrchestratorFeatures Features { get; set; } = new();
}

/// <summary>
/// What the server can do, as it told the robot.
/// </summary>
public sealed class OrchestratorFeatures
{
    public bool SubmitLogsWithMachineTokenAvailable { get; set; }
}
