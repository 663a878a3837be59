/*
 * A messaging command that carries the fields needed to create a tenant migration record.
 * StartTime is nullable, so a record can be created before any start time is known.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.Commands;

public class CreateTenantMigration : CommandBase
{
    public string MigrationCorrelationId { get; set; }

    public Guid TenantId { get; set; }

    public TenantMigrationRole Role { get; set; }

    public TenantMigrationStatus Status { get; set; }

    /// <summary>
    /// Null when the migration has not started yet, unlike Created, which always holds a value.
    /// </summary>
    public DateTime? StartTime { get; set; }

    public DateTime Created { get; set; }
}
