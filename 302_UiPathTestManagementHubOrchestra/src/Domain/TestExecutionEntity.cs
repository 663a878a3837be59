/*
 * Maps a tenant-scoped row of TestExecutions that ties a project and a batch execution key to an
 * optional test set execution, with creation time and creator tracked through ICreationTracking.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

[Table("TestExecutions")]
public class TestExecutionEntity : BaseGuidEntity, ICreationTracking, ITenantAware
{
    [Column("ProjectId")]
    public Guid ProjectId { get; set; }

    /// <summary>
    /// Nullable, so a test execution can exist without a linked TestSetExecutionEntity, and the
    /// navigation below then has nothing to load.
    /// </summary>
    [Column("TestSetExecutionId")]
    public Guid? TestSetExecutionId { get; set; }
    [ForeignKey(nameof(TestSetExecutionId))]
    public virtual TestSetExecutionEntity TestSetExecution { get; set; }

    [Column("BatchExecutionKey")]
    public Guid BatchExecutionKey { get; set; }

    [Column("Created")]
    public DateTime Created { get; set; }

    [Column("CreatedBy")]
    public Guid? CreatedBy { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("Version")]
    public byte[] Version { get; set; }
}
