using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202009271900)]
    public class Migration_202009271900_FkTestCaseLogs_Executions : Migration
    {
        private readonly string _fkName = "FK_TestCaseLogs_TestExecutions_TestExecutionId";

        public override void Up()
        {
            // The key allows log rows with no TestExecutionId. Any
            // non-null value must match an existing TestExecutions Id, or Up fails.
            this.CreateFk("tmcore", _fkName, "TestCaseLogs", "TestExecutionId", "TestExecutions", "Id");
        }

        public override void Down()
        {
            // This removes only the constraint. The TestExecutionId column stays.
            Delete.ForeignKey(_fkName).OnTable("TestCaseLogs").InSchema("tmcore");
        }
    }
}
