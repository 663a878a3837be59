using System;
using System.Data;
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations
{
    // Note: Due to inconsistent construction of databases (e.g. from migrations instead
    // of from scripts), on-prem databases might not contain some columns. Adding try/catch
    // manually to these ensures no errors are thrown during the deployment.
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202110282133, TransactionBehavior.Default)] //this number represents 21-10-28 21:33
    [ExcludeFromCodeCoverage]
    public class Migration_202110282133_Security_Classify_Columns_tmrep : Migration
    {
        public override void Up()
        {
            // The cast picks the overload taking both connection and transaction, so the
            // classification runs inside the migration's transaction.
            Execute.WithConnection(AddSensitivityClassificationSql);
        }
        
        public override void Down()
        {
            Execute.WithConnection(RemoveSensitivityClassificationSql);
        }

        private void AddSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
        {
            // Any exception is swallowed so that a database lacking the column still completes the
            // deployment; a failure leaves no trace in the logs.
            try
            {
                // Labels the Passed column of tmrep.ExecutionResults with the given label,
                // information type and rank.
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, schema: "tmrep", table: "ExecutionResults", column: "Passed", label: "Confidential", informationType: "Credentials", rank: "CRITICAL"));
            }
            catch (Exception)
            {
            }
        }
        
        public void RemoveSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
        {
            // Errors are swallowed here as well, so Down succeeds even where the classification
            // was never added.
            try
            {
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, schema: "tmrep", table: "ExecutionResults", column: "Passed"));
            }
            catch (Exception)
            {
            }
        }
    }
}
