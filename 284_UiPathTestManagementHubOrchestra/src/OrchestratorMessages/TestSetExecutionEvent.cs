/*
 * Ledger event for test-set execution progress with its organization unit from BaseLedgerEvent,
 * carrying the fields of the started and finished events, with Id for TestSetExecutionId.
 */
using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;

public class TestSetExecutionEvent : BaseLedgerEvent
{
    public long Id { get; set; }
    public Guid BatchExecutionKey { get; set; }
    public Guid TestSetKey { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public TestSetExecutionStatus Status { get; set; }
    public CoverageStatus CoverageStatus { get; set; }
    public int RunId { get; set; }
}
