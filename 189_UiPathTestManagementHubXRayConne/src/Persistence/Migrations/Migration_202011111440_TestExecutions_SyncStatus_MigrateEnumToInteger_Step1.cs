/*
 * Step 1 of 4 for turning TestExecutions.SyncStatus from text into an integer. It adds
 * SyncStatus_New as a nullable int, since existing rows have no value until Step 2 fills them.
 * Down drops the column.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111440)]
    public class Migration_202011111440_TestExecutions_SyncStatus_MigrateEnumToInteger_Step1 : Migration
    {
        public override void Up() =>
            Create.Column("SyncStatus_New").OnTable("TestExecutions").InSchema("tmxray")
                .AsInt32().Nullable();

        public override void Down() =>
            Delete.Column("SyncStatus_New").FromTable("TestExecutions").InSchema("tmxray");
    }
}
