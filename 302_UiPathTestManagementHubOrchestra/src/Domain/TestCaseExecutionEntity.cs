/*
 * Maps a tenant-scoped row of TestCaseExecutions, one test case run inside a test set execution:
 * its numeric id, the job key, the app and version it ran against, timing, status, data variation
 * and free-form info. TestSetExecutionId here is a Guid foreign key, so it never holds the long
 * TestSetExecutionId value that TestSetExecutionEntity carries.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

[Table("TestCaseExecutions")]
public class TestCaseExecutionEntity : BaseGuidEntity, ITenantAware
{
    [Column("TestCaseExecutionId")]
    public long TestCaseExecutionId { get; set; }

    [Column("JobKey")]
    public Guid JobKey { get; set; }

    [Column("TestSetExecutionId")]
    public Guid TestSetExecutionId { get; set; }
    /// <summary>
    /// The foreign key is declared on TestSetExecutionId.
    /// </summary>
    [ForeignKey(nameof(TestSetExecutionId))]
    public virtual TestSetExecutionEntity TestSetExecution { get; set; }

    [Column("UniqueId")]
    public Guid UniqueId { get; set; }

    [Column("AppVersion")]
    public string AppVersion { get; set; }

    [Column("VersionNumber")]
    public string VersionNumber { get; set; }

    /// <summary>
    /// StartTime and EndTime are nullable, so either may be absent.
    /// </summary>
    [Column("StartTime")]
    public DateTime? StartTime { get; set; }

    [Column("EndTime")]
    public DateTime? EndTime { get; set; }

    [Column("Status")]
    public TestExecutionStatus Status { get; set; }

    [Column("DataVariationIdentifier")]
    public string DataVariationIdentifier { get; set; }

    [Column("Info")]
    public string Info { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("Version")]
    public byte[] Version { get; set; }

    /// <summary>
    /// Nullable here, while the column of the same name on TestSetExecutionEntity is a plain bool,
    /// so code reading it must handle null.
    /// </summary>
    [Column("SynchronizationComplete")]
    public bool? SynchronizationComplete { get; set; }
}
