/*
 * Adds an Updated timestamp to tmcore.TestCaseLogs and fills it for existing rows from the best
 * available source. The backfill runs three batched updates in order: ExecutionEnd first, then
 * ExecutionStart for rows still empty, then the Created time of the owning TestExecutions row.
 * Only after all three does the column become NOT NULL. Down drops it.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305111000)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305111000_AddColumnUpdatedToTestCaseLogsTable : Migration
    {
        public override void Up()
        {
            Create.Column("Updated").OnTable("TestCaseLogs").InSchema(MigrationConfig.SCHEMA)
                .AsDateTime().Nullable();

            Execute.WithConnection(UpdateExistingTestCaseLogsToIncludeUpdated);

            // DateTime.UtcNow is evaluated when the migration builds its expressions. The default
            // is therefore the fixed moment of this run, not the time of each later insert.
            Alter.Column("Updated").OnTable("TestCaseLogs").InSchema(MigrationConfig.SCHEMA)
                .AsDateTime().NotNullable().WithDefaultValue(DateTime.UtcNow);
        }

        public override void Down()
        {
            Delete.Column("Updated")
                .FromTable("TestCaseLogs").InSchema(MigrationConfig.SCHEMA);
        }

        private static void UpdateExistingTestCaseLogsToIncludeUpdated(IDbConnection connection, IDbTransaction transaction)
        {
            int batchSize = 1000;
            // Each of the three queries only touches rows whose Updated is still NULL, so a value
            // set by an earlier step is never overwritten.
            string updateQuery = $@"
                UPDATE TOP ({batchSize})
                    [{MigrationConfig.SCHEMA}].[TestCaseLogs]
                SET
                    Updated = tcl.ExecutionEnd
                FROM
                    [{MigrationConfig.SCHEMA}].[TestCaseLogs] tcl 
                WHERE tcl.Updated IS NULL AND tcl.ExecutionEnd IS NOT NULL;
            ";
            // For example, a log with no ExecutionEnd but a set ExecutionStart is skipped by the
            // first query and gets ExecutionStart here.
            string updateFromExecutionStart = $@"
                UPDATE TOP ({batchSize})
                    [{MigrationConfig.SCHEMA}].[TestCaseLogs]
                SET
                    Updated = tcl.ExecutionStart
                FROM
                    [{MigrationConfig.SCHEMA}].[TestCaseLogs] tcl 
                WHERE tcl.Updated IS NULL AND tcl.ExecutionStart IS NOT NULL;
            ";
            // Covers rows that had neither time, taking Created from the TestExecutions row
            // matched on TestExecutionId.
            string updateFromTestExecutionCreatedAt = $@"
                UPDATE TOP ({batchSize})
                    [{MigrationConfig.SCHEMA}].[TestCaseLogs]
                SET
                    Updated = te.Created
                FROM
                     [{MigrationConfig.SCHEMA}].[TestExecutions] te
                    JOIN [{MigrationConfig.SCHEMA}].[TestCaseLogs] tcl ON te.Id = tcl.TestExecutionId
                WHERE tcl.Updated IS NULL;
            ";
            // The call order sets precedence. Swapping these calls would let ExecutionStart or the
            // execution's Created time win over ExecutionEnd.
            ExecuteInBatch(connection, transaction, updateQuery, batchSize);

            ExecuteInBatch(connection, transaction, updateFromExecutionStart, batchSize);

            ExecuteInBatch(connection, transaction, updateFromTestExecutionCreatedAt, batchSize);
        }

        /// <summary>
        /// Each query gets its own loop, so a short final pass in one step ends only that step and
        /// the next step still runs.
        /// </summary>
        private static void ExecuteInBatch(IDbConnection connection, IDbTransaction transaction, string sqlQuery,
            int batchSize)
        {
            var rowsAffected = batchSize;
            while (rowsAffected == batchSize)
            {
                using IDbCommand command = connection.CreateCommand();
                command.CommandText = sqlQuery;
                command.Transaction = transaction;
                rowsAffected = command.ExecuteNonQuery();
            }
        }
    }
}
