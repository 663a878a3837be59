/*
 * Maps a tenant-scoped row of TestSetExecutions, one run of a test set in a folder: its numeric id
 * and name, the test set's numeric id and optional key, its batch, timing, status, trigger type
 * and whether synchronization is complete. Navigation properties reach the folder and the
 * TestCaseExecutionEntity and TestExecutionEntity rows that point back here through their Guid
 * TestSetExecutionId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

[Table("TestSetExecutions")]
public class TestSetExecutionEntity : BaseGuidEntity, ITenantAware
{
    [Column("TestSetExecutionId")]
    public long TestSetExecutionId { get; set; }

    [Column("Name")]
    public string Name { get; set; }

    [Column("TestSetId")]
    public long TestSetId { get; set; }

    [Column("TestSetKey")]
    public Guid? TestSetKey { get; set; }

    [Column("BatchExecutionKey")]
    public Guid BatchExecutionKey { get; set; }

    [Column("StartTime")]
    public DateTime? StartTime { get; set; }

    [Column("EndTime")]
    public DateTime? EndTime { get; set; }

    [Column("Status")]
    public TestExecutionStatus Status { get; set; }

    [Column("TriggerType")]
    public ExecutionTriggerType TriggerType { get; set; }

    [Column("FolderId")]
    public Guid FolderId { get; set; }

    [Column("SynchronizationComplete")]
    public bool SynchronizationComplete { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("Version")]
    public byte[] Version { get; set; }

    [Column("IsReExecutionRunning")]
    public bool IsReExecutionRunning { get; set; }

    /// <summary>
    /// Carries no ForeignKey attribute; the pairing with the FolderId Guid column relies on the
    /// framework's naming convention.
    /// </summary>
    public virtual FolderEntity Folder { get; set; }

    public virtual IEnumerable<TestCaseExecutionEntity> TestCaseExecutions { get; set; }

    public virtual IEnumerable<TestExecutionEntity> TestExecutions { get; set; }
}
