/*
 * Swaps the unique index on tmcore.TestCaseLogs so that uniqueness covers TestExecutionId,
 * TestCaseId, RunId and VariationId instead of only TestExecutionId, TestCaseId and VariationId.
 * Up and Down mirror each other: each drops the index the other creates and rebuilds the one it
 * dropped.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202302061050)]
    [ExcludeFromCodeCoverage]
    public class Migration_202302061050_AlterUniqueConstraintOnTestCaseLogs : Migration
    {
        public override void Up()
        {
            // The old index is dropped first because its three-column key would keep rejecting
            // rows that differ only by RunId.
            Delete.Index("UQ_TestCaseLogs_TestExecutionId_TestCaseId_VariationId").OnTable("TestCaseLogs").InSchema("tmcore");

            Create.Index("UQ_TestCaseLogs_TestExecutionId_TestCaseId_RunId_VariationId").OnTable("TestCaseLogs").InSchema("tmcore")
                .OnColumn("TestExecutionId").Ascending()
                .OnColumn("TestCaseId").Ascending()
                .OnColumn("RunId").Ascending()
                .OnColumn("VariationId").Ascending()
                .WithOptions().Unique();
        }

        public override void Down()
        {
            Delete.Index("UQ_TestCaseLogs_TestExecutionId_TestCaseId_RunId_VariationId").OnTable("TestCaseLogs").InSchema("tmcore");

            // Rebuilding the narrower unique index only succeeds if no two rows share
            // TestExecutionId, TestCaseId and VariationId while differing in RunId.
            Create.Index("UQ_TestCaseLogs_TestExecutionId_TestCaseId_VariationId").OnTable("TestCaseLogs").InSchema("tmcore")
                .OnColumn("TestExecutionId").Ascending()
                .OnColumn("TestCaseId").Ascending()
                .OnColumn("VariationId").Ascending()
                .WithOptions().Unique();
        }
    }
}
