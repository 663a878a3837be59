/*
 * Swaps the unique index on tmqtest.TestCaseLogs for one that also includes RunId, so a test case
 * log may repeat across runs of the same execution. It depends on the RunId column added by
 * migration 202302261050, whose lower version runs first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302261255)]
[ExcludeFromCodeCoverage]
public class Migration_202302261255_AlterUniqueConstraintOnTestCaseLogs : Migration
{
    public override void Up()
    {
        // The old index must be dropped first, because rows that differ only in RunId would break
        // it.
        Delete.Index("UX_TmTestCaseLogIdConnectionId")
            .OnTable("TestCaseLogs")
            .InSchema("tmqtest");

        // For example, two rows that share execution, connection, test case and variation but have
        // RunId 1 and 2 are now both allowed.
        Create.Index("UQ_TestCaseLogs_TmTestExecutionId_ConnectionId_TmTestCaseId_RunId_VariationId")
          .OnTable("TestCaseLogs")
          .InSchema("tmqtest")
          .OnColumn("TmTestExecutionId").Ascending()
          .OnColumn("ConnectionId").Ascending()
          .OnColumn("TmTestCaseId").Ascending()
          .OnColumn("RunId").Ascending()
          .OnColumn("VariationId").Ascending()
          .WithOptions().Unique();
    }

    public override void Down()
    {
        Delete.
            Index("UQ_TestCaseLogs_TmTestExecutionId_ConnectionId_TmTestCaseId_RunId_VariationId")
            .OnTable("TestCaseLogs")
            .InSchema("tmqtest");

        // This restores the original four-column key without RunId. Rollback fails if the table
        // holds rows that differ only in RunId.
        Create.
            Index("UX_TmTestCaseLogIdConnectionId")
             .OnTable("TestCaseLogs")
             .InSchema("tmqtest")
             .OnColumn("TmTestExecutionId").Ascending()
             .OnColumn("ConnectionId").Ascending()
             .OnColumn("TmTestCaseId").Ascending()
             .OnColumn("VariationId").Ascending()
             .WithOptions().Unique();
    }
}
