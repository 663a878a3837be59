/*
 * Adds a ProjectId GUID column to tmcore.TestCaseLogs and copies each log's value from its
 * TestExecutions row. The column starts nullable, is backfilled, and then becomes NOT NULL with a
 * Guid.Empty default. Down drops it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305021047)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305021047_AddProjectIdColumnInTestCaseLogTable : Migration
    {
        public override void Up()
        {
            Create.Column("ProjectId").OnTable("TestCaseLogs").InSchema("tmcore")
                .AsGuid().Nullable();

            UpdateExistingTestCaseLogsToIncludeProjectId();

            // Guid.Empty only applies to rows inserted later without a ProjectId. Rows filled by
            // the backfill keep the value they copied.
            Alter.Column("ProjectId").OnTable("TestCaseLogs").InSchema("tmcore")
                .AsGuid().NotNullable().WithDefaultValue(Guid.Empty);
        }

        public override void Down()
        {
            Delete.Column("ProjectId").FromTable("TestCaseLogs").InSchema("tmcore");
        }

        private void UpdateExistingTestCaseLogsToIncludeProjectId()
        {
            // Uses the same loop shape as the ExecutionType backfill but with batches of 500.
            // Still-NULL rows matched by the join are updated until a pass updates fewer than 500.
            Execute.Sql(@"
                DECLARE @Rows INT,
                        @BatchSize INT;

                SET @BatchSize = 500;
                SET @Rows = @BatchSize;

                WHILE (@Rows = @BatchSize)
                BEGIN
                    UPDATE TOP (@BatchSize)
                        [tmcore].[TestCaseLogs]
                    SET
                        ProjectId = te.ProjectId
                    FROM
                        [tmcore].[TestExecutions] te
                        JOIN [tmcore].[TestCaseLogs] tcl ON te.Id = tcl.TestExecutionId
                    WHERE tcl.ProjectId IS NULL;

                    SET @Rows = @@ROWCOUNT;
                END;
            ");
        }
    }
}
