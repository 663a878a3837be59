/*
 * Defines numbered performance command types and string keys for performance data.
 */
namespace UiPath.Shared.Activities.Performance
{
    public enum PerfCommandType
    {
        /// <summary>
        /// Zero is Undefined, so an unset PerfCommandType field reads as Undefined.
        /// </summary>
        Undefined = 0,
        Start = 1,
        Stop = 2,
        Alive = 3,
        Data = 4,
        Error = 5
    }

    public static class PerformanceDataKeys
    {
        public const string ProfilingDataKey = "Profiling";
        public const string LoggingDataKey = "Log";
        public const string PortDataKey = "Port";
        public const string AgentDataKey = "Agent";
    }
}
