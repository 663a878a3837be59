/*
 * Describes a test set execution to be created. Its numeric ids sit alongside a Guid batch key, an
 * optional test set key, timing, status, trigger type and folder.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class CreateTestSetExecution : CommandBase
{
    public long TestSetExecutionId { get; set; }

    public string Name { get; set; }

    public long TestSetId { get; set; }

    /// <summary>
    /// Nullable, unlike BatchExecutionKey, so a test set execution can be recorded without a test
    /// set key.
    /// </summary>
    public Guid? TestSetKey { get; set; }

    public Guid BatchExecutionKey { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TestExecutionStatus Status { get; set; }

    public ExecutionTriggerType TriggerType { get; set; }

    public Guid FolderId { get; set; }
}
