/*
 * The three states a synchronization task moves between. NEW is the default.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

public enum OrchestratorSynchronizationTaskStatus
{
    NEW,
    IN_PROGRESS,
    COMPLETED
}
