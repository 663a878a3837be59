/*
 * Maps a tenant-scoped row of the OrchestratorSynchronizationTasks table that tracks one
 * synchronization task by its numeric TaskId, along with the ParentTaskId it sits under, the
 * TestSetExecutionId it concerns, its status and when it was last updated.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

[Table("OrchestratorSynchronizationTasks")]
public class OrchestratorSynchronizationTaskEntity : BaseGuidEntity, ITenantAware
{
    /// <summary>
    /// OrchestratorSynchronizationTaskKey looks rows up by this column.
    /// </summary>
    [Column("TaskId")]
    public long TaskId { get; set; }

    [Column("ParentTaskId")]
    public long ParentTaskId { get; set; }

    [Column("TestSetExecutionId")]
    public long TestSetExecutionId { get; set; }

    [Column("Status")]
    public OrchestratorSynchronizationTaskStatus Status { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("LastUpdated")]
    public DateTime LastUpdated { get; set; }
}
