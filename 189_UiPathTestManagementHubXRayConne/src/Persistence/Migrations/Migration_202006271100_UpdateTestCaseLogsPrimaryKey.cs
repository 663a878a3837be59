/*
 * Rebuilds the TestCaseLogs primary key so that VariationId joins TestCaseId and TestExecutionId.
 * A single test case and execution can then hold several log rows that differ by variation. Down
 * restores the two-column key.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006271100)]
    public class Migration_202006271100_UpdateTestCaseLogsPrimaryKey : Migration
    {
        public override void Up()
        {
            // The old key must be dropped first because the new key reuses the name
            // PK_TestCaseLogs.
            Delete.PrimaryKey("PK_TestCaseLogs")
                .FromTable("TestCaseLogs").InSchema("tmxray");

            Create.PrimaryKey("PK_TestCaseLogs")
                .OnTable("TestCaseLogs").WithSchema("tmxray")
                .Columns(new[] { "TestCaseId", "TestExecutionId", "VariationId" });
        }

        public override void Down()
        {
            Delete.PrimaryKey("PK_TestCaseLogs")
                .FromTable("TestCaseLogs").InSchema("tmxray");

            // This fails if rows share TestCaseId and TestExecutionId but differ in VariationId,
            // because the two-column key would then contain duplicates.
            Create.PrimaryKey("PK_TestCaseLogs")
                .OnTable("TestCaseLogs").WithSchema("tmxray")
                .Columns(new[] { "TestCaseId", "TestExecutionId" });
        }
    }
}
