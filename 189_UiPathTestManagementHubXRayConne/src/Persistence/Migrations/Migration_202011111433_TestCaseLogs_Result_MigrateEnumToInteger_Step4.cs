/*
 * Step 4 renames Result_New to Result so that the integer column takes over the old name. Down
 * renames it back so the Down methods of the earlier steps can find Result_New.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111433)]
    public class Migration_202011111433_TestCaseLogs_Result_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up() =>
            Rename.Column("Result_New").OnTable("TestCaseLogs").InSchema("tmxray")
                .To("Result");

        public override void Down() =>
            Rename.Column("Result").OnTable("TestCaseLogs").InSchema("tmxray")
                .To("Result_New");
    }
}
