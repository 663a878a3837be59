/*
 * Step 4 renames SyncStatus_New to SyncStatus so that the integer column takes over the old name.
 * Down renames it back so the Down methods of the earlier steps can find SyncStatus_New.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111443)]
    public class Migration_202011111443_TestExecutions_SyncStatus_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up() =>
            Rename.Column("SyncStatus_New").OnTable("TestExecutions").InSchema("tmxray")
                .To("SyncStatus");

        public override void Down() =>
            Rename.Column("SyncStatus").OnTable("TestExecutions").InSchema("tmxray")
                .To("SyncStatus_New");
    }
}
