/*
 * Adds an integer ExecutionType column to tmcore.TestCaseLogs and copies each log's value from the
 * TestExecutions row it belongs to. Up creates the column as nullable, backfills it with a batched
 * SQL update, then makes it NOT NULL with default 0. Down drops the column.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202304010905)]
    [ExcludeFromCodeCoverage]
    public class Migration_202304010905_AddExecutionTypeToTestCaseLogs : Migration
    {
        public override void Up()
        {
            // Created nullable so existing rows can gain the column before they have a value.
            Create.Column("ExecutionType").OnTable("TestCaseLogs").InSchema("tmcore")
                .AsInt32().Nullable();

            UpdateExistingTestCaseLogsInSyncWithTestExecutions();

            Alter.Column("ExecutionType").OnTable("TestCaseLogs").InSchema("tmcore")
                .AsInt32().NotNullable().WithDefaultValue(0);
        }

        public override void Down()
        {
            Delete.Column("ExecutionType").FromTable("TestCaseLogs").InSchema("tmcore");
        }

        private void UpdateExistingTestCaseLogsInSyncWithTestExecutions()
        {
            // Each pass updates at most 1000 still-NULL rows, and the loop ends after a pass that
            // touches fewer. For example, 2500 pending rows run as 1000, 1000 and 500.
            Execute.Sql(
            @"
                DECLARE @Rows INT,
                        @BatchSize INT;

                SET @BatchSize = 1000;
                SET @Rows = @BatchSize;

                WHILE (@Rows = @BatchSize)
                BEGIN
                    UPDATE TOP (@BatchSize)
                        [tmcore].[TestCaseLogs]
                    SET
                        ExecutionType = te.ExecutionType
                    FROM
                        [tmcore].[TestExecutions] te
                        JOIN [tmcore].[TestCaseLogs] tcl ON te.Id = tcl.TestExecutionId
                    WHERE tcl.ExecutionType IS NULL;

                    SET @Rows = @@ROWCOUNT;
                END;
            ");
        }
    }
}
