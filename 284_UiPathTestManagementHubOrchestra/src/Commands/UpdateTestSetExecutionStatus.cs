/*
 * Updates the status and timing of a test set execution, found by its numeric id and batch key,
 * and also carries a synchronization flag.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateTestSetExecutionStatus : VersionedEntityCommand
{
    public long TestSetExecutionId { get; set; }

    public Guid BatchExecutionKey { get; set; }

    /// <summary>
    /// TestSetKey is not nullable in this command, while the create and full update commands allow
    /// it to be null.
    /// </summary>
    public Guid TestSetKey { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TestExecutionStatus Status { get; set; }

    public bool SynchronizationComplete { get; set; }
}
