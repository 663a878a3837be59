/*
 * Test case execution states in the message namespace. Their order and values match
 * TestExecutionStatus.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages
{
    public enum TestCaseExecutionStatus
    {
        Pending,
        Running,
        Cancelling,
        Passed,
        Failed,
        Cancelled
    }
}
