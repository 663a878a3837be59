/*
 * Persistence model for one tenant migration record, stored in the TenantMigrations table with
 * each property bound to the column of the same name. AutoMapper builds it from
 * CreateTenantMigration and maps it to TenantMigrationDto.
 */
using System;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.TenantMigration.Domain;

[Table("TenantMigrations")]
public class TenantMigrationEntity : BaseGuidEntity, ITenantAware
{
    /// <summary>
    /// Defaults to an empty string so a newly constructed entity does not carry null into the
    /// NotNullable column.
    /// </summary>
    [Column("MigrationCorrelationId")]
    public string MigrationCorrelationId { get; set; } = string.Empty;

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("Role")]
    public TenantMigrationRole Role { get; set; }

    [Column("Status")]
    public TenantMigrationStatus Status { get; set; }

    [Column("StartTime")]
    public DateTime? StartTime { get; set; }

    [Column("EndTime")]
    public DateTime? EndTime { get; set; }

    [Column("Created")]
    public DateTime? Created { get; set; }
}
