/*
 * Copies ProjectId from TestCases onto TestSetTestCaseAssignments through a new GUID column. The
 * column is added nullable, then filled batch by batch in C# through Execute.WithConnection. It is
 * then altered to NOT NULL with a Guid.Empty default. Down simply drops it.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305051513)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305051513_AddProjectIdColumnInTestSetTestCaseAssignment : Migration
    {
        public override void Up()
        {
            Create.Column("ProjectId").OnTable("TestSetTestCaseAssignments").InSchema(MigrationConfig.SCHEMA)
                .AsGuid().Nullable();

            // Must run before the Alter below, while the column still accepts NULL for rows not
            // yet filled.
            Execute.WithConnection(UpdateExistingTestSetTestCaseAssignmentsToIncludeProjectId);

            Alter.Column("ProjectId").OnTable("TestSetTestCaseAssignments").InSchema(MigrationConfig.SCHEMA)
                .AsGuid().NotNullable().WithDefaultValue(Guid.Empty);
        }

        public override void Down()
        {
            Delete.Column("ProjectId")
                .FromTable("TestSetTestCaseAssignments").InSchema(MigrationConfig.SCHEMA);
        }

        private void UpdateExistingTestSetTestCaseAssignmentsToIncludeProjectId(IDbConnection connection,
            IDbTransaction transaction)
        {
            int batchSize = 1000;
            // Only rows still NULL are chosen. This avoids rewriting filled rows and lets the row
            // count drop below 1000 to end the loop.
            string updateQuery = $@"
                UPDATE TOP ({batchSize})
                    [{MigrationConfig.SCHEMA}].[TestSetTestCaseAssignments]
                SET
                    ProjectId = tc.ProjectId
                FROM
                    [{MigrationConfig.SCHEMA}].[TestCases] tc
                        JOIN [{MigrationConfig.SCHEMA}].[TestSetTestCaseAssignments] tctsa ON tc.Id = tctsa.TestCaseId
                    WHERE tctsa.ProjectId IS NULL;
            ";
            ExecuteInBatch(connection, transaction, updateQuery, batchSize);
        }

        /// <summary>
        /// Builds a fresh command on each pass, and the using declaration disposes it at the end of
        /// that iteration.
        /// </summary>
        private static void ExecuteInBatch(IDbConnection connection, IDbTransaction transaction, string sqlQuery,
            int batchSize)
        {
            var rowsAffected = batchSize;
            while (rowsAffected == batchSize)
            {
                using IDbCommand command = connection.CreateCommand();
                command.CommandText = sqlQuery;
                // The command must carry the open transaction. SqlClient, for example, refuses to
                // run a command without it while the connection has a local transaction pending.
                command.Transaction = transaction;
                rowsAffected = command.ExecuteNonQuery();
            }
        }
    }
}
