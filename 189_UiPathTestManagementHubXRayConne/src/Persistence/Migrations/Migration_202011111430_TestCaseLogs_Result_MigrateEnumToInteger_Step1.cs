/*
 * Step 1 of 4 for turning TestCaseLogs.Result from text into an integer. It adds Result_New as a
 * nullable int, since existing rows have no value until Step 2 fills them. Down drops the column.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111430)]
    public class Migration_202011111430_TestCaseLogs_Result_MigrateEnumToInteger_Step1 : Migration
    {
        public override void Up() =>
            Create.Column("Result_New").OnTable("TestCaseLogs").InSchema("tmxray")
                .AsInt32().Nullable();

        public override void Down() =>
            Delete.Column("Result_New").FromTable("TestCaseLogs").InSchema("tmxray");
    }
}
