/*
 * Step 3 drops the old text Result column from TestCaseLogs after Result_New holds the converted
 * values. Down recreates Result as nullable 255-character text, which stays empty until Step 2's
 * Down refills it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111432)]
    public class Migration_202011111432_TestCaseLogs_Result_MigrateEnumToInteger_Step3 : Migration
    {
        public override void Up() =>
            Delete.Column("Result").FromTable("TestCaseLogs").InSchema("tmxray");

        public override void Down() =>
            Create.Column("Result").OnTable("TestCaseLogs").InSchema("tmxray")
                .AsString(255).Nullable();
    }
}
