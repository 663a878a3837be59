/*
 * How a test set execution was triggered. Manual is 0 and the default.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

public enum ExecutionTriggerType
{
    Manual,
    Scheduled,
    ExternalTool,
}
