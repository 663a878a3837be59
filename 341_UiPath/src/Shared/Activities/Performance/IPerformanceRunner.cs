/*
 * Performance command kinds, plus string keys for profiling, log, port and agent data.
 */
namespace UiPath.Shared.Activities.Performance;

public enum PerfCommandType
{
    /// <summary>
    /// Undefined is zero, so a default-initialized value never stands for a real command.
    /// </summary>
    Undefined = 0,
    Start,
    Stop,
    Alive,
    Data,
    Error
}

public static class PerformanceDataKeys
{
    public const string ProfilingDataKey = "Profiling";
    public const string LoggingDataKey = "Log";
    public const string PortDataKey = "Port";
    public const string AgentDataKey = "Agent";
}
