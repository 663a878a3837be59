/*
 * Attaches data sensitivity classifications to five personal or credential columns of tmusr.Users
 * and removes them on rollback. Up and Down each hand a callback to Execute.WithConnection, which
 * runs it with the migration's connection and transaction. Each callback builds one
 * MigrationSecurityDto per column and passes it, together with this migration, to MigrationHelper.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202110282136, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202110282136_Security_Classify_Columns_tmusr : Migration
    {
        public override void Up()
        {
            // The callback receives the runner's connection and transaction, so its statements
            // share the migration's transaction.
            Execute.WithConnection(AddSensitivityClassificationSql);
        }

        public override void Down()
        {
            Execute.WithConnection(RemoveSensitivityClassificationSql);
        }

        private void AddSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
        {
            // Any exception ends the whole block. If one column fails, the columns after it are
            // not classified, yet the migration still completes and is recorded as applied.
            try
            {
                // The three trailing strings are each column's classification. LastName gets
                // Confidential - GDPR, while Email and FirstName get Highly Confidential - GDPR,
                // and Password and UserName are typed as Credentials.
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "Email", "Highly Confidential - GDPR", "ContactInfo", "CRITICAL"));
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "FirstName", "Highly Confidential - GDPR", "Name", "CRITICAL"));
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "LastName", "Confidential - GDPR", "Name", "CRITICAL"));
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "Password", "Highly Confidential", "Credentials", "CRITICAL"));
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "UserName", "Highly Confidential", "Credentials", "CRITICAL"));
            }
            catch (Exception)
            {
                // Do nothing.
                // Ignore this migration if the table/column doesn't exist for tests for example.
            }
        }

        public void RemoveSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
        {
            // Removal names only the schema, table and column, in the same order as Up, and
            // ignores failures the same way.
            try
            {
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "Email"));
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "FirstName"));
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "LastName"));
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "Password"));
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmusr", "Users", "UserName"));
            }
            catch (Exception)
            {
                // Do nothing.
                // Ignore this migration if the table/column doesn't exist for tests for example.
            }
        }
    }
}
