/*
 * Updates every field of a test set execution, identified by Guid. This includes its numeric ids,
 * optional key, batch key, timing, status and trigger type, plus a synchronization completion flag
 * and the inherited Version bytes.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateTestSetExecution : VersionedEntityCommand
{
    public Guid Id { get; set; }

    public long TestSetExecutionId { get; set; }

    public string Name { get; set; }

    public long TestSetId { get; set; }

    public Guid? TestSetKey { get; set; }

    public Guid BatchExecutionKey { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TestExecutionStatus Status { get; set; }

    public ExecutionTriggerType TriggerType { get; set; }

    public bool SynchronizationComplete { get; set; }
}
