/*
 * Rebuilds the unique index on tmxray.TestCaseLogs so that RunId joins TestExecutionId, TestCaseId
 * and VariationId in the key; Down restores the three-column index. It needs the RunId column,
 * which the previous migration by number adds.
 */
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202302251055)]
    [ExcludeFromCodeCoverage]
    public class Migration_202302251055_AlterUniqueConstraintOnTestCaseLogs: Migration
    {
        public override void Up()
        {
            // The old index must be dropped first, because while it exists a second run of the
            // same case and variation within one execution would be rejected.
            Delete.Index("UQ_TestCaseLogs_TestExecutionId_TestCaseId_VariationId")
                .OnTable("TestCaseLogs")
                .InSchema("tmxray");

            // Example: rows (E, C, run 1, V) and (E, C, run 2, V) may both exist now, but two rows
            // with run 1 still collide.
            Create.Index("UQ_TestCaseLogs_TestExecutionId_TestCaseId_RunId_VariationId")
                .OnTable("TestCaseLogs")
                .InSchema("tmxray")
                .OnColumn("TestExecutionId").Ascending()
                .OnColumn("TestCaseId").Ascending()
                .OnColumn("RunId").Ascending()
                .OnColumn("VariationId").Ascending()
                .WithOptions().Unique();
        }

        public override void Down()
        {
            Delete.Index("UQ_TestCaseLogs_TestExecutionId_TestCaseId_RunId_VariationId")
                .OnTable("TestCaseLogs")
                .InSchema("tmxray");

            // Recreating the three-column index fails if any rows differ only by RunId, so such
            // rows have to be gone before rolling back.
            Create.Index("UQ_TestCaseLogs_TestExecutionId_TestCaseId_VariationId")
                .OnTable("TestCaseLogs")
                .InSchema("tmxray")
                .OnColumn("TestExecutionId").Ascending()
                .OnColumn("TestCaseId").Ascending()
                .OnColumn("VariationId").Ascending()
                .WithOptions().Unique();
        }
    }
}
