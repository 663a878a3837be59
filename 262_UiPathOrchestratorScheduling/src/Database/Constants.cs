/*
 * Names shared by scheduler setup and the raw SQL in QuartzSystemTriggers; the query matches rows
 * only under these exact names.
 */
namespace UiPath.Orchestrator.Scheduling.Database
{
    internal static class Constants
    {
        public const string SchemaName = "quartz";
        public const string SystemSchedulerInstanceName = "UiPathQuartzSchedulerSystem";
        public const string SchedulerInstanceName = "UiPathQuartzScheduler";
        public const string OrchestratorSystemGroupName = "ORCHESTRATOR_INTERNAL";
    }
}
