/*
 * Event type names as constant strings in a lowercase "entity.action" form. They cover test set
 * executions, test case executions and test sets. Being const, their values are compiled into
 * calling assemblies, so a change needs those callers rebuilt.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events;

public static class EventTypes
{
    /// <summary>
    /// Execution events follow the lifecycle, from created and started through one of the end
    /// states passed, failed or cancelled.
    /// </summary>
    public const string TestSetExecutionCreated = "testsetexecution.created";
    public const string TestSetExecutionStarted = "testsetexecution.started";
    public const string TestSetExecutionPassed = "testsetexecution.passed";
    public const string TestSetExecutionFailed = "testsetexecution.failed";
    public const string TestSetExecutionCancelled = "testsetexecution.cancelled";
    public const string TestCaseExecutionCreated = "testcaseexecution.created";
    public const string TestCaseExecutionStarted = "testcaseexecution.started";
    public const string TestCaseExecutionPassed = "testcaseexecution.passed";
    public const string TestCaseExecutionFailed = "testcaseexecution.failed";
    public const string TestCaseExecutionCancelled = "testcaseexecution.cancelled";
    /// <summary>
    /// Test set events cover only definition changes, namely created, updated and deleted, not
    /// runs.
    /// </summary>
    public const string TestSetCreated = "testset.created";
    public const string TestSetUpdated = "testset.updated";
    public const string TestSetDeleted = "testset.deleted";
}
