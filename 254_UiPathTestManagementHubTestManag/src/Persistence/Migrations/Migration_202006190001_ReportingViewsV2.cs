/*
 * Runs three embedded SQL scripts, named for TestCases, Requirements and requirement-to-test-case
 * views, one after another. Down is empty, so a rollback leaves them in place.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006190001)]
    public class Migration_202006190001_ReportingViewsV2 : Migration
    {
        public override void Up()
        {
            // The scripts run in the order of these calls.
            this.Execute.EmbeddedScript($"{this.GetType().Namespace}.Scripts.202006190001_TestCasesViewScript.sql");
            this.Execute.EmbeddedScript($"{this.GetType().Namespace}.Scripts.202006190001_RequirementsViewScript.sql");
            this.Execute.EmbeddedScript($"{this.GetType().Namespace}.Scripts.202006190001_RequirementsTestcasesViewScript.sql");
        }

        public override void Down()
        {
        }
    }
}
