/*
 * Adds ProjectId to RequirementTestCaseAssignments and backfills it from the linked TestCases row.
 * Up creates the column nullable and queues the backfill through Execute.WithConnection, so C#
 * code loops a fixed-size UPDATE on the migration's connection and transaction. It then makes the
 * column NOT NULL with a Guid.Empty default. Down drops the column.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305051315)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305051315_AddProjectIdColumnInRequirementTestCaseAssignmentsTable : Migration
    {
        public override void Up()
        {
            Create.Column("ProjectId").OnTable("RequirementTestCaseAssignments").InSchema(MigrationConfig.SCHEMA)
                .AsGuid().Nullable();

            // The backfill is queued as an expression, so it runs after the column exists and
            // before the NOT NULL change.
            Execute.WithConnection(UpdateExistingRequirementTestCaseAssignmentsToIncludeProjectId);

            Alter.Column("ProjectId").OnTable("RequirementTestCaseAssignments").InSchema(MigrationConfig.SCHEMA)
                .AsGuid().NotNullable().WithDefaultValue(Guid.Empty);
        }

        public override void Down()
        {
            Delete.Column("ProjectId")
                .FromTable("RequirementTestCaseAssignments").InSchema(MigrationConfig.SCHEMA);
        }

        private void UpdateExistingRequirementTestCaseAssignmentsToIncludeProjectId(IDbConnection connection,
            IDbTransaction transaction)
        {
            int batchSize = 1000;
            // batchSize is written into the SQL text and also passed to ExecuteInBatch. The two
            // must match, or the stop test compares against the wrong count.
            string updateQuery = $@"
                UPDATE TOP ({batchSize})
                    [{MigrationConfig.SCHEMA}].[RequirementTestCaseAssignments]
                SET
                    ProjectId = tc.ProjectId
                FROM
                    [{MigrationConfig.SCHEMA}].[TestCases] tc
                        JOIN [{MigrationConfig.SCHEMA}].[RequirementTestCaseAssignments] rtca ON tc.Id = rtca.TestCaseId
                    WHERE rtca.ProjectId IS NULL;
            ";
            ExecuteInBatch(connection, transaction, updateQuery, batchSize);
        }

        /// <summary>
        /// Reruns the same query until a run affects fewer rows than batchSize. Starting
        /// rowsAffected at batchSize forces the first run. For example, 2300 pending rows run as
        /// 1000, 1000 and 300, then the loop stops.
        /// </summary>
        private static void ExecuteInBatch(IDbConnection connection, IDbTransaction transaction, string sqlQuery,
            int batchSize)
        {
            var rowsAffected = batchSize;
            while (rowsAffected == batchSize)
            {
                using IDbCommand command = connection.CreateCommand();
                command.CommandText = sqlQuery;
                // Each command joins the migration's transaction, so every batch commits or rolls
                // back together with the rest of the migration.
                command.Transaction = transaction;
                rowsAffected = command.ExecuteNonQuery();
            }
        }
    }
}
