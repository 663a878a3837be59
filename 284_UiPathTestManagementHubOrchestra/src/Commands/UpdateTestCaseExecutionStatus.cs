/*
 * Updates the status of a test case execution, found by its numeric id and unique Guid, together
 * with the job, timing, info and order.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateTestCaseExecutionStatus : VersionedEntityCommand
{
    public long TestCaseExecutionId { get; set; }

    public Guid UniqueId { get; set; }

    public Guid JobKey { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public string Info { get; set; }

    public TestExecutionStatus Status { get; set; }

    /// <summary>
    /// This flag is sent together with the status, so one command can both change the state and
    /// mark synchronization as done.
    /// </summary>
    public bool SynchronizationComplete { get; set; }

    public int ExecutionOrder { get; set; }
}
