/*
 * Adds two nullable unbounded text columns, AutomationProjectName and AutomationTestCaseName, to
 * tmcore.TestCaseLogs and removes them again in Down.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202212010506, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202212010506_AddColumns_To_TestCaseLog : Migration
    {
        public override void Up()
        {
            // Nullable with no default, so existing log rows get no value and readers must handle
            // null.
            Create.Column("AutomationProjectName")
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsString(int.MaxValue)
                .Nullable();
            Create.Column("AutomationTestCaseName")
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsString(int.MaxValue)
                .Nullable(); 
        }

        public override void Down()
        {
            // Each column is dropped in its own statement, and any names stored in it are lost.
            Delete.Column("AutomationProjectName").FromTable("TestCaseLogs").InSchema("tmcore");
            Delete.Column("AutomationTestCaseName").FromTable("TestCaseLogs").InSchema("tmcore");
        }
    }
}
