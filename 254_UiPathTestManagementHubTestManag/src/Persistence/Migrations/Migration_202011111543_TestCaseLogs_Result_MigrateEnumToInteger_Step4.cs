/*
 * Renames Result_New to Result so the integer column takes over the old name. This works only
 * after Step3 has dropped the string column, because the two columns cannot share a name.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111543)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111543_TestCaseLogs_Result_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up()
        {
            this.Rename.Column("Result_New").OnTable("TestCaseLogs").InSchema("tmcore").To("Result");
        }

        public override void Down()
        {
            this.Rename.Column("Result").OnTable("TestCaseLogs").InSchema("tmcore").To("Result_New");
        }
    }
}
