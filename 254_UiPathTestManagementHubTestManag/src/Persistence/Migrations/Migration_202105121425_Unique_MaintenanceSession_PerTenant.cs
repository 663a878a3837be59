/*
 * Adds a filtered unique index on MaintenanceSessions.TenantId covering only rows whose State
 * differs from MaintenanceState.None; Down drops it.
 */
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags("Development", "Staging", "Production")]
[Migration(202105121425)]
[ExcludeFromCodeCoverage]
public class Migration_202105121425_Unique_MaintenanceSession_PerTenant: Migration
{
    public override void Up()
    {
        // A tenant may have many sessions in None but at most one in any other state. A second
        // such row for that tenant fails to insert, and the index itself cannot be created while
        // duplicates exist.
        Create
            .Index("IX_MaintenanceSessions_TenantId_FilterNone")
            .OnTable("MaintenanceSessions")
            .InSchema(MigrationConfig.SCHEMA)
            .OnColumn(nameof(MaintenanceSessionEntity.TenantId)).Ascending()
            .WithOptions().Unique()
            .WithOptions().Filter($"State <> {(int)MaintenanceState.None}");
    }

    public override void Down()
    {
        Delete.Index("IX_MaintenanceSessions_TenantId_FilterNone").OnTable("MaintenanceSessions").InSchema(MigrationConfig.SCHEMA);
    }
}
