/*
 * Renames Source_New to Source so the integer column takes over the old name. This works only
 * after Step3 has dropped the string column, because two columns in one table cannot share a name.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111633)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111633_TestExecutions_Source_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up()
        {
            this.Rename.Column("Source_New").OnTable("TestExecutions").InSchema("tmcore").To("Source");
        }

        public override void Down()
        {
            this.Rename.Column("Source").OnTable("TestExecutions").InSchema("tmcore").To("Source_New");
        }
    }
}
