/*
 * Maps one row of the ObjectMigrationLog table for a single migrated object. The row records the
 * object's identifier before and after migration, its entity type and name, details, outcome
 * status and serialized JSON. Each row belongs to one migration job through ProjectMigrationJobId
 * and is scoped by project and tenant ids.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Domain;

[Table("ObjectMigrationLog")]
public class ObjectMigrationLogEntity : BaseGuidEntity, ITenantAware
{
    /// <summary>
    /// String columns default to empty, so a new entity never holds null text before it is filled.
    /// </summary>
    [Column("OldObjectIdentifier")]
    public string OldObjectIdentifier { get; set; } = string.Empty;

    [Column("NewObjectIdentifier")]
    public string NewObjectIdentifier { get; set; } = string.Empty;

    [Column("EntityType")]
    public MigrationEntityType EntityType { get; set; }

    [Column("EntityName")]
    public string EntityName { get; set; } = string.Empty;

    [Column("Details")]
    public string Details { get; set; } = string.Empty;

    [Column("ObjectJson")]
    public string ObjectJson { get; set; } = string.Empty;

    [Column("Status")]
    public MigrationStatus Status { get; set; }


    [Column("Created")]
    public DateTime Created { get; set; }

    [Column("ProjectMigrationJobId")]
    public Guid ProjectMigrationJobId { get; set; }

    [Column("ProjectId")]
    public Guid ProjectId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    /// <summary>
    /// The navigation to the owning job is resolved through the ProjectMigrationJobId column
    /// declared above.
    /// </summary>
    [ForeignKey("ProjectMigrationJobId")]
    public virtual ProjectMigrationJobEntity ProjectMigrationJob { get; set;  }
}
