/*
 * Shared orchestrator scheduling constants: a retry cap, continue delays whose names give seconds,
 * 72-hour auto-cancel and task-tree timeouts, and one error message.
 */
namespace UiPath.TestManagementHub.Orchestrator
{
    public static class OrchestratorConstants
    {
        public const int SchedulerMaxRetries = 12;
        public const int TestSetExecutionSyncTaskContinueTimeInSeconds = 10;
        public const int TestCaseExecutionSyncTaskContinueTimeInSeconds = 5;
        public const int ReExecutionSyncTaskContinueTimeInSeconds = 5;
        public const int AutoCancelExecutionTimeoutHours = 72;
        public const int TaskTreeRootTaskTimeoutHours = 72;
        public const string OrchestratorSynchronizationTaskDoesNotExistErrorMessage = "Orchestrator Synchronization Task does not exist";
    }
}
