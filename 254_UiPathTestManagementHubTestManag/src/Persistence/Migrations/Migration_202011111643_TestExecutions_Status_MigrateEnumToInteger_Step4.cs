/*
 * Renames Status_New to Status so the integer column takes over the old name. This works only
 * after Step3 has dropped the string column, because two columns in one table cannot share a name.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111643)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111643_TestExecutions_Status_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up()
        {
            this.Rename.Column("Status_New").OnTable("TestExecutions").InSchema("tmcore").To("Status");
        }

        public override void Down()
        {
            this.Rename.Column("Status").OnTable("TestExecutions").InSchema("tmcore").To("Status_New");
        }
    }
}
