/*
 * The lifecycle states of a test execution. The member order matches the two status enums under
 * OrchestratorMessages, so their numeric values line up.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

public enum TestExecutionStatus
{
    Pending,
    Running,
    Cancelling,
    Passed,
    Failed,
    Cancelled,
}
