/*
 * Ledger message for a test-set execution, matching TestSetExecutionCreated except that
 * OrganizationUnitId and OrganizationUnitKey replace FolderId and FolderKey, Id replaces
 * TestSetExecutionId, and Status is a TestSetExecutionStatus.
 */
using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;

public class LedgerTestSetExecution
{
    public long Id { get; set; }
    public string Name { get; set; }
    public long TestSetId { get; set; }
    public long OrganizationUnitId { get; set; }
    public Guid OrganizationUnitKey { get; set; }
    public Guid BatchExecutionKey { get; set; }
    public ExecutionTriggerType TriggerType { get; set; }
    public TestSetExecutionStatus Status { get; set; }
    public CoverageStatus CoverageStatus { get; set; }
    public long? CreatorUserId { get; set; }
    public DateTime CreationTime { get; set; }
}
