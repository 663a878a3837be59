using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags("Development", "Staging", "Production")]
[Migration(202105110110)]
public class Migration_202105110110_AddMaintenanceSessions : Migration
{
    public override void Up()
    {
        // State stores the MaintenanceSessionState enum as an int. The three timestamps stay null
        // until their stage is reached.
        Create
            .Table("MaintenanceSessions").InSchema(MigrationConfig.SCHEMA)
            .WithColumn(nameof(MaintenanceSession.Id)).AsGuid().PrimaryKey()
            .WithColumn(nameof(MaintenanceSession.TenantId)).AsGuid().NotNullable()
            .WithColumn(nameof(MaintenanceSession.State)).AsInt32().NotNullable()
            .WithColumn(nameof(MaintenanceSession.DrainedAt)).AsDateTime().Nullable()
            .WithColumn(nameof(MaintenanceSession.SuspendedAt)).AsDateTime().Nullable()
            .WithColumn(nameof(MaintenanceSession.EndedAt)).AsDateTime().Nullable()
            .WithColumn(nameof(MaintenanceSession.Created)).AsDateTime().NotNullable()
            .WithColumn(nameof(MaintenanceSession.CreatedBy)).AsGuid().Nullable()
            .WithColumn(nameof(MaintenanceSession.Updated)).AsDateTime().NotNullable()
            .WithColumn(nameof(MaintenanceSession.UpdatedBy)).AsGuid().Nullable();

        // The sequential GUID default is added after the table exists, because it attaches to the
        // Id column.
        MigrationHelper.AddFastGuidForColumn(this, MigrationConfig.SCHEMA, "MaintenanceSessions", nameof(MaintenanceSession.Id));
    }

    public override void Down()
    {
        // The default is removed first so that its constraint is not left behind when the table is
        // dropped.
        MigrationHelper.RemoveFastGuidForColumn(this, MigrationConfig.SCHEMA, "MaintenanceSessions", nameof(MaintenanceSession.Id));
        Delete.Table("MaintenanceSessions").InSchema(MigrationConfig.SCHEMA);
    }
}
