namespace UiPath.Service.Orchestrator.Core;

/// <summary>
/// Where logs waiting for the server are stored and how they are sent: the store's key (one file
/// per key), the most entries in one batch, and how long a short batch waits for more.
/// </summary>
public interface IPersistentLogSettings
{
    string LogsDatabaseKey { get; }
    int LogsMaxBatchSize { get; }
    TimeSpan LogsFlushInterval { get; }
}

/// <summary>
/// How many log entries wait in memory and in the store.
/// </summary>
public sealed class LoggerState
{
    public int LogsInTable { get; set; }
    public int LogsInMemory { get; set; }

    public bool AnyPending() => LogsInTable > 0 || LogsInMemory > 0;
}
