/*
 * Gives each TestSteps row the ProjectId of its test case. Up adds a nullable GUID column and
 * fills it by repeating a 1000-row UPDATE joined to TestCases on TestCaseId. It then makes the
 * column NOT NULL with Guid.Empty as default. Down drops the column.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305051316)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305051316_AddProjectIdColumnInTestStepTable : Migration
    {
        public override void Up()
        {
            Create.Column("ProjectId").OnTable("TestSteps").InSchema(MigrationConfig.SCHEMA)
                .AsGuid().Nullable();

            // Queued in order, so it runs between creating the column and tightening it to NOT
            // NULL.
            Execute.WithConnection(UpdateExistingTestStepsToIncludeProjectId);

            Alter.Column("ProjectId").OnTable("TestSteps").InSchema(MigrationConfig.SCHEMA)
                .AsGuid().NotNullable().WithDefaultValue(Guid.Empty);
        }

        public override void Down()
        {
            Delete.Column("ProjectId")
                .FromTable("TestSteps").InSchema(MigrationConfig.SCHEMA);
        }

        private void UpdateExistingTestStepsToIncludeProjectId(IDbConnection connection, IDbTransaction transaction)
        {
            int batchSize = 1000;
            // TOP caps each statement. The ProjectId IS NULL filter makes every pass pick rows not
            // yet filled, so passes never repeat work.
            string updateQuery = $@"
                UPDATE TOP ({batchSize})
                    [{MigrationConfig.SCHEMA}].[TestSteps]
                SET
                    ProjectId = tc.ProjectId
                FROM
                    [{MigrationConfig.SCHEMA}].[TestCases] tc
                        JOIN [{MigrationConfig.SCHEMA}].[TestSteps] ts ON tc.Id = ts.TestCaseId
                    WHERE ts.ProjectId IS NULL;
            ";
            ExecuteInBatch(connection, transaction, updateQuery, batchSize);
        }

        /// <summary>
        /// rowsAffected starts at batchSize only to enter the loop. If the pending count is an
        /// exact multiple, such as 1000, the runs are 1000 then 0, so one empty pass ends the loop.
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
                // ExecuteNonQuery returns the UPDATE's row count, which drives the loop condition.
                rowsAffected = command.ExecuteNonQuery();
            }
        }
    }
}
