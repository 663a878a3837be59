/*
 * Adds soft-delete columns to Tenants through the shared helper. As an AutoReversingMigration,
 * Down is derived from the expressions recorded in Up.
 */
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags("Development", "Staging", "Production")]
[Migration(202105041447)]
public class Migration_202105041447_TenantSoftDelete : AutoReversingMigration
{
    public override void Up()
    {
        MigrationHelper.CreateSoftDeleteColumns(this, "Tenants", MigrationConfig.SCHEMA);
    }
}
