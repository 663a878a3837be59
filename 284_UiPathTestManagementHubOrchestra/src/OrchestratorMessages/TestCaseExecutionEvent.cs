/*
 * Ledger event for test-case execution progress that takes its organization unit from
 * BaseLedgerEvent; its fields mirror TestCaseExecutionBase, with Id in place of
 * TestCaseExecutionId and a TestCaseExecutionStatus status.
 */
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;

public class TestCaseExecutionEvent : BaseLedgerEvent
{
    public long Id { get; set; }
    public Guid UniqueId { get; set; }
    public Guid BatchExecutionKey { get; set; }
    public Guid JobKey { get; set; }
    public Guid TestSetKey { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public string Info { get; set; }
    public string HostMachineName { get; set; }
    public string RobotName { get; set; }
    public string TestCaseName { get; set; }
    public string PackageIdentifier { get; set; }
    public TestCaseExecutionStatus Status { get; set; }
    public int ExecutionOrder { get; set; }
}
