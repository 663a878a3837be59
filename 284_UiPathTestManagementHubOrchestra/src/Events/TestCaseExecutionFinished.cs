/*
 * Event for a finished test-case execution, carrying every field from TestCaseExecutionBase.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events
{
    public class TestCaseExecutionFinished : TestCaseExecutionBase
    {
    }
}
