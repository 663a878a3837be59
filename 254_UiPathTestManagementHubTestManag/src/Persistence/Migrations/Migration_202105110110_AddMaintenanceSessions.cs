/*
 * Creates the MaintenanceSessions table, with an integer State and a nullable timestamp for each
 * of the drained, suspended and ended stages plus audit columns. It then attaches a fast-GUID
 * default to the Id column. Down removes the default first and then drops the table.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags("Development", "Staging", "Production")]
[Migration(202105110110)]
public class Migration_202105110110_AddMaintenanceSessions : Migration
{
    public override void Up()
    {
        // Only Id has a primary key. TenantId, State, Created and Updated are required, and the
        // stage timestamps stay null until that stage is reached.
        Create
            .Table("MaintenanceSessions").InSchema(MigrationConfig.SCHEMA)
            .WithColumn(nameof(MaintenanceSessionEntity.Id)).AsGuid().PrimaryKey()
            .WithColumn(nameof(MaintenanceSessionEntity.TenantId)).AsGuid().NotNullable()
            .WithColumn(nameof(MaintenanceSessionEntity.State)).AsInt32().NotNullable()
            .WithColumn(nameof(MaintenanceSessionEntity.DrainedAt)).AsDateTime().Nullable()
            .WithColumn(nameof(MaintenanceSessionEntity.SuspendedAt)).AsDateTime().Nullable()
            .WithColumn(nameof(MaintenanceSessionEntity.EndedAt)).AsDateTime().Nullable()
            .WithColumn(nameof(MaintenanceSessionEntity.Created)).AsDateTime().NotNullable()
            .WithColumn(nameof(MaintenanceSessionEntity.CreatedBy)).AsGuid().Nullable()
            .WithColumn(nameof(MaintenanceSessionEntity.Updated)).AsDateTime().NotNullable()
            .WithColumn(nameof(MaintenanceSessionEntity.UpdatedBy)).AsGuid().Nullable();

        // This must run after Create.Table, since the default is attached to a column that has to
        // exist.
        MigrationHelper.AddFastGuidForColumn(this, MigrationConfig.SCHEMA, "MaintenanceSessions", nameof(MaintenanceSessionEntity.Id));
    }

    public override void Down()
    {
        // The default is removed while the table still exists, before the table is deleted.
        MigrationHelper.RemoveFastGuidForColumn(this, MigrationConfig.SCHEMA, "MaintenanceSessions", nameof(MaintenanceSessionEntity.Id));
        Delete.Table("MaintenanceSessions").InSchema(MigrationConfig.SCHEMA);
    }
}
