/*
 * Names the related data that can be expanded on a test case execution.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

public enum OrchestratorTestCaseExecutionExpand
{
    TestCase,
    TestCaseAssertions,
    TestCaseExecutionAttachments
}
