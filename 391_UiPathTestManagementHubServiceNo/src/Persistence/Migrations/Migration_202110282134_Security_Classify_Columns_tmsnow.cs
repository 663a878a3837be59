/*
 * On upgrade, marks three credential columns of tmsnow.Connections with sensitivity
 * classifications; on rollback, removes those marks. Each batch runs through
 * Execute.WithConnection on the migration's own connection and transaction.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using System.Diagnostics.CodeAnalysis;

    using UiPath.TestManagementHub.Common.Database;

    using FluentMigrator;

    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202110282134, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202110282134_Security_Classify_Columns_tmsnow : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The delegate receives the runner's connection and transaction, so the helper calls
            // can run inside the migration's transaction.
            Execute.WithConnection(AddSensitivityClassificationSql);
        }

        public override void Down()
        {
            Execute.WithConnection(RemoveSensitivityClassificationSql);
        }

        /// <summary>
        /// UserName and Password get identical values, while Token gets a different first and
        /// second value. Any exception is caught and dropped, so the migration still counts as
        /// applied, but a failure on one column skips the calls after it.
        /// </summary>
        private void AddSensitivityClassificationSql(System.Data.IDbConnection connection, System.Data.IDbTransaction transaction)
        {
            try
            {
                this.ExecuteAddSensitivityClassificationSql(new(connection, transaction, "tmsnow", "Connections", "UserName", "Confidential", "Credentials", "CRITICAL"));
                this.ExecuteAddSensitivityClassificationSql(new(connection, transaction, "tmsnow", "Connections", "Password", "Confidential", "Credentials", "CRITICAL"));
                this.ExecuteAddSensitivityClassificationSql(new(connection, transaction, "tmsnow", "Connections", "Token", "Highly Confidential", "Other", "CRITICAL"));
            }
            catch (System.Exception)
            {
                // we ignore exceptions here
            }
        }

        /// <summary>
        /// Mirrors the add step column by column, passing blank strings in the three classification
        /// slots. Failures are swallowed in the same way.
        /// </summary>
        public void RemoveSensitivityClassificationSql(System.Data.IDbConnection connection, System.Data.IDbTransaction transaction)
        {
            try
            {
                this.ExecuteRemoveSensitivityClassificationSql(new(connection, transaction, "tmsnow", "Connections", "UserName", "", "", ""));
                this.ExecuteRemoveSensitivityClassificationSql(new(connection, transaction, "tmsnow", "Connections", "Password", "", "", ""));
                this.ExecuteRemoveSensitivityClassificationSql(new(connection, transaction, "tmsnow", "Connections", "Token", "", "", ""));
            }
            catch (System.Exception)
            {
                // we ignore exceptions here
            }
        }
    }
}
