/*
 * Maps a row of ProjectMigrationJobs, the record of one import or export run for a project. It
 * holds the run's type, status, purge state, object counts, project details, options and schema
 * version. It also holds the package identity and size, a retry count, and timestamps for
 * creation, update and execution. The attachment, object log and step log entities refer back to
 * it through their ProjectMigrationJobId foreign keys.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Domain;

[Table("ProjectMigrationJobs")]
public class ProjectMigrationJobEntity : BaseGuidEntity, ITenantAware, ICreationTracking, IModificationTracking
{
    [Column("Type")]
    public MigrationJobType Type { get; set; }

    [Column("Status")]
    public MigrationJobStatus Status { get; set; }

    /// <summary>
    /// New jobs start with PurgeStatus.None unless it is set otherwise.
    /// </summary>
    [Column("PurgeStatus")]
    public PurgeStatus PurgeStatus { get; set; } = PurgeStatus.None;

    /// <summary>
    /// ObjectCountDetails, ProjectDetails and Options hold structured values, two DTOs and a JSON
    /// object, each under a single column name.
    /// </summary>
    [Column("ObjectCountDetails")]
    public ObjectCountsDto ObjectCountDetails { get; set; }

    [Column("ProjectDetails")]
    public ProjectDto ProjectDetails { get; set; }

    [Column("Options")]
    public JObject Options { get; set; }

    [Column("SchemaVersion")]
    public string SchemaVersion { get; set; }

    [Column("PackageName")]
    public string PackageName { get; set; }

    /// <summary>
    /// Package id, package size and chunk size are nullable, so a job can exist before any package
    /// is known.
    /// </summary>
    [Column("TMPackageId")]
    public Guid? TMPackageId { get; set; }

    [Column("Details")]
    public string Details { get; set; }

    [Column("PackageSize")]
    public long? PackageSize { get; set; }

    [Column("ChunkSize")]
    public int? ChunkSize { get; set; }

    [Column("RetryCount")]
    public int RetryCount { get; set; }

    [Column("Created")]
    public DateTime Created { get; set; }

    [Column("Updated")]
    public DateTime Updated { get; set; }

    /// <summary>
    /// The execution timestamps are nullable, so a job that has not started or finished leaves them
    /// empty.
    /// </summary>
    [Column("ExecutionStarted")]
    public DateTime? ExecutionStarted { get; set; }

    [Column("ExecutionFinished")]
    public DateTime? ExecutionFinished { get; set; }

    [Column("CreatedBy")]
    public Guid? CreatedBy { get; set; }

    [Column("UpdatedBy")]
    public Guid? UpdatedBy { get; set; }

    [Column("ProjectId")]
    public Guid ProjectId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("TMRelativeUrl")]
    public string TMRelativeUrl { get; set; }
}
