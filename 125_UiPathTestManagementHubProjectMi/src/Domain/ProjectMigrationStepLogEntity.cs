/*
 * Maps a row of ProjectMigrationStepLog, which tracks one named step of a migration job for one
 * entity type. It records the folder and file the step concerns, how many objects it covered, its
 * status, and when it was created and last updated. Rows link to their job through
 * ProjectMigrationJobId and carry project and tenant ids.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Domain;

[Table("ProjectMigrationStepLog")]
public class ProjectMigrationStepLogEntity : BaseGuidEntity, ITenantAware
{
    [Column("MigrationStep")]
    public string MigrationStep { get; set; } = string.Empty;

    [Column("EntityType")]
    public MigrationEntityType EntityType { get; set; }

    [Column("Folder")]
    public string Folder { get; set; } = string.Empty;

    [Column("FileName")]
    public string FileName { get; set; } = string.Empty;

    /// <summary>
    /// Starts at zero, so a new step record reports no objects until a count is set.
    /// </summary>
    [Column("ObjectCount")]
    public int ObjectCount { get; set; } = 0;

    [Column("Status")]
    public MigrationStatus Status { get; set; }


    [Column("Created")]
    public DateTime Created { get; set; }

    [Column("Updated")]
    public DateTime Updated { get; set; }

    [Column("ProjectMigrationJobId")]
    public Guid ProjectMigrationJobId { get; set; }

    [Column("ProjectId")]
    public Guid ProjectId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [ForeignKey("ProjectMigrationJobId")]
    public virtual ProjectMigrationJobEntity ProjectMigrationJob { get; set; }
}
