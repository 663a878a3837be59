/*
 * Drops the tmcore.TestCases_Exe table that the earlier schema move produced. Down recreates it
 * empty.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202007081936)]
    public class Migration_202007081936_RemoveTestExecutionTestCases : Migration
    {
        private const string TABLE_TESTCASES_EXE = "TestCases_Exe";

        public override void Up()
        {
            this.Delete.Table(TABLE_TESTCASES_EXE).InSchema("tmcore");
        }

        public override void Down()
        {
            // A rollback restores the columns and the primary key, but none of the rows that Up
            // deleted.
            this.Create.Table(TABLE_TESTCASES_EXE)
               .InSchema("tmcore")
               .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
               .WithColumn("Name").AsString().NotNullable()
               .WithColumn("Version").AsString().Nullable();
        }
    }
}
