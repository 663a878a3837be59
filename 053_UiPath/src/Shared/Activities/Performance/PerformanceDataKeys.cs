/*
 * Keys for performance data: profiling, logging, port and agent.
 */
namespace UiPath.Shared.Activities.Performance
{
    public static class PerformanceDataKeys
    {
        public const string ProfilingDataKey = "Profiling";
        public const string LoggingDataKey = "Log";
        public const string PortDataKey = "Port";
        public const string AgentDataKey = "Agent";
    }
}
