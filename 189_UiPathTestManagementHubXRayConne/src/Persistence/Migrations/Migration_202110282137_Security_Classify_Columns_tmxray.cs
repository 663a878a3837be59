/*
 * Puts sensitivity classification labels on three tmxray.Connections columns in Up and removes
 * them in Down. Both directions run through Execute.WithConnection, so each helper call gets the
 * migration's open connection and transaction. UserName and Password get Confidential, Credentials
 * and CRITICAL; Token gets Highly Confidential, Other and CRITICAL.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202110282137)]
    [ExcludeFromCodeCoverage]
    public class Migration_202110282137_Security_Classify_Columns_tmxray : Migration
    {
        public override void Up()
        {
            Execute.WithConnection(AddSensitivityClassificationSql);
        }

        public override void Down()
        {
            Execute.WithConnection(RemoveSensitivityClassificationSql);
        }

        private void AddSensitivityClassificationSql(System.Data.IDbConnection connection,
            System.Data.IDbTransaction transaction)
        {
            // Any exception from the three calls is caught and discarded, so the migration still
            // counts as applied even if labels were not set. A failure in one call also skips the
            // calls after it.
            try
            {
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this,
                    new MigrationSecurityDto(connection, transaction, "tmxray", "Connections", "UserName",
                        "Confidential", "Credentials", "CRITICAL"));
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this,
                    new MigrationSecurityDto(connection, transaction, "tmxray", "Connections", "Password",
                        "Confidential", "Credentials", "CRITICAL"));
                // Token alone is classed Highly Confidential with information type Other; the two
                // credential columns above share their values.
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this,
                    new MigrationSecurityDto(connection, transaction, "tmxray", "Connections", "Token",
                        "Highly Confidential", "Other", "CRITICAL"));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This method is public while the add method is private. It passes only schema, table and
        /// column, since removing a label needs no classification values, and it discards
        /// exceptions in the same way.
        /// </summary>
        public void RemoveSensitivityClassificationSql(System.Data.IDbConnection connection,
            System.Data.IDbTransaction transaction)
        {
            try
            {
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this,
                    new MigrationSecurityDto(connection, transaction, "tmxray", "Connections", "UserName"));
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this,
                    new MigrationSecurityDto(connection, transaction, "tmxray", "Connections", "Password"));
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this,
                    new MigrationSecurityDto(connection, transaction, "tmxray", "Connections", "Token"));
            }
            catch (Exception) { }
        }
    }
}
