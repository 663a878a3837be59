/*
 * Ledger message for a test-case execution, with the fields of TestCaseExecutionCreated except
 * that OrganizationUnitId and OrganizationUnitKey replace FolderId and FolderKey, Id replaces
 * TestCaseExecutionId, and Status is a TestCaseExecutionStatus. It declares the organization
 * fields itself instead of deriving from BaseLedgerEvent.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;

public class LedgerTestCaseExecution
{
    public long Id { get; set; }
    public long OrganizationUnitId { get; set; }
    public Guid OrganizationUnitKey { get; set; }
    public long? JobId { get; set; }
    public Guid BatchExecutionKey { get; set; }
    public Guid JobKey { get; set; }
    public long TestSetExecutionId { get; set; }
    public long TestCaseId { get; set; }
    public long? ReleaseVersionId { get; set; }
    public string VersionNumber { get; set; }
    public string Info { get; set; }
    public TestCaseExecutionStatus Status { get; set; }
    public string DataVariationIdentifier { get; set; }
    public Guid UniqueId { get; set; }
    public int ExecutionOrder { get; set; }
}
