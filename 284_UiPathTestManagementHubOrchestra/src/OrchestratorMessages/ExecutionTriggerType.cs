/*
 * Trigger types in the message namespace. They have the same members and order as the Enums
 * ExecutionTriggerType.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages
{
    public enum ExecutionTriggerType
    {
        Manual,
        Scheduled,
        ExternalTool
    }
}
