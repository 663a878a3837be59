/*
 * Runs three embedded SQL scripts, named for TestCaseLogs, TestExecutions and Defects views, in
 * the order listed. Down is empty.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006190000)]
    public class Migration_202006190000_ReportingViewsV2_TestExecution : Migration
    {
        public override void Up()
        {
            // Each resource name is the class namespace plus .Scripts. plus the file name, so
            // every .sql file must be embedded at that path.
            this.Execute.EmbeddedScript($"{this.GetType().Namespace}.Scripts.202006190000_TestCaseLogsViewScript.sql");
            this.Execute.EmbeddedScript($"{this.GetType().Namespace}.Scripts.202006190000_TestExecutionsViewScript.sql");
            this.Execute.EmbeddedScript($"{this.GetType().Namespace}.Scripts.202006190000_DefectsViewScript.sql");
        }

        public override void Down()
        {
        }
    }
}
