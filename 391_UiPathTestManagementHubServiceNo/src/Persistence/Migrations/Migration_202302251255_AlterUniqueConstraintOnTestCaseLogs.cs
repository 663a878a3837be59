/*
 * Widens the unique index on tmsnow.TestCaseLogs to include RunId, and restores the narrower index
 * on rollback.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using System.Diagnostics.CodeAnalysis;

    using UiPath.TestManagementHub.Common.Database;

    using FluentMigrator;

    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202302251255, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202302251255_AlterUniqueConstraintOnTestCaseLogs : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The old index has to go, because it would still reject two logs that differ only in
            // RunId. For example, execution E, connection C, test case T and variation V logged in
            // run 1 and again in run 2 would clash.
            Delete.Index("UQ_TestCaseLogs_TmTestExecutionId_ConnectionId_TmTestCaseId_VariationId")
                    .OnTable("TestCaseLogs")
                        .InSchema("tmsnow");

            // RunId sits between TmTestCaseId and VariationId. With this index, rows keyed E, C,
            // T, V with RunId 1 and RunId 2 are both accepted, while a second row with RunId 1 is
            // rejected.
            Create.Index("UQ_TestCaseLogs_TmTestExecutionId_ConnectionId_TmTestCaseId_RunId_VariationId")
                    .OnTable("TestCaseLogs")
                        .InSchema("tmsnow")
                    .OnColumn("TmTestExecutionId")
                        .Ascending()
                    .OnColumn("ConnectionId")
                        .Ascending()
                    .OnColumn("TmTestCaseId")
                        .Ascending()
                    .OnColumn("RunId")
                        .Ascending()
                    .OnColumn("VariationId")
                        .Ascending()
                    .WithOptions()
                    .Unique();
        }

        public override void Down()
        {
            // The wider index is dropped before the narrower one is rebuilt. Recreating the
            // narrower index fails if any logs differ only in RunId, since a unique index cannot
            // be built over duplicate rows.
            Delete.Index("UQ_TestCaseLogs_TmTestExecutionId_ConnectionId_TmTestCaseId_RunId_VariationId")
                    .OnTable("TestCaseLogs")
                        .InSchema("tmsnow");

            Create.Index("UQ_TestCaseLogs_TmTestExecutionId_ConnectionId_TmTestCaseId_VariationId")
                    .OnTable("TestCaseLogs")
                        .InSchema("tmsnow")
                    .OnColumn("TmTestExecutionId")
                        .Ascending()
                    .OnColumn("ConnectionId")
                        .Ascending()
                    .OnColumn("TmTestCaseId")
                        .Ascending()
                    .OnColumn("VariationId")
                        .Ascending()
                    .WithOptions()
                    .Unique();
        }
    }
}
