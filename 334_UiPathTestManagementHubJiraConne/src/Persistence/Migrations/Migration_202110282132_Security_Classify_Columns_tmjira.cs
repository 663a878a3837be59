/*
 * Marks the credential columns of tmjira.Connections with sensitivity classifications, and removes
 * them on Down. Up and Down each hand FluentMigrator a callback through Execute.WithConnection,
 * which receives the migration's open connection and transaction. Each callback makes three
 * MigrationHelper calls, one per column: UserName, Password and Token. Each call gets a
 * MigrationSecurityDto that carries the connection, the transaction, the target column, and the
 * label, information type and rank to apply. Any exception is swallowed, so the migration counts
 * as applied even when no classification was written.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{

    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202110282132)]
    [ExcludeFromCodeCoverage]
    public class Migration_202110282132_Security_Classify_Columns_tmjira : Migration
    {
        public override void Up()
        {
            Execute.WithConnection(AddSensitivityClassificationSql);
        }

        public override void Down()
        {
            Execute.WithConnection(RemoveSensitivityClassificationSql);
        }

        /// <summary>
        /// All three columns get rank CRITICAL; only UserName carries the GDPR label, and Token is
        /// typed Other rather than Credentials.
        /// </summary>
        private void AddSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
        {
            // One try block covers all three calls, so if the UserName call throws, the Password
            // and Token calls are skipped too.
            try
            {
                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection: connection,
                    transaction: transaction,
                    schema: "tmjira",
                    table: "Connections",
                    column: "UserName",
                    label: "Highly Confidential - GDPR",
                    informationType: "Credentials",
                    rank: "CRITICAL"));

                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection: connection,
                    transaction: transaction,
                    schema: "tmjira",
                    table: "Connections",
                    column: "Password",
                    label: "Highly Confidential",
                    informationType: "Credentials",
                    rank: "CRITICAL"));

                MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection: connection,
                    transaction: transaction,
                    schema: "tmjira",
                    table: "Connections",
                    column: "Token",
                    label: "Highly Confidential",
                    informationType: "Other",
                    rank: "CRITICAL"));
            }
            catch (Exception)
            {
                //might not be installed , continue.
            }
        }

        /// <summary>
        /// Mirrors the add path for the same three columns, with label, information type and rank
        /// left empty in each DTO.
        /// </summary>
        public void RemoveSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
        {
            // As in Up, the first call that fails skips the rest, and the error never reaches the
            // migration runner.
            try
            {
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(
                    connection: connection,
                    transaction: transaction,
                    schema: "tmjira",
                    table: "Connections",
                    column: "UserName",
                    label: "",
                    informationType: "",
                    rank: ""));

                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(
                    connection: connection,
                    transaction: transaction,
                    schema: "tmjira",
                    table: "Connections",
                    column: "Password",
                    label: "",
                    informationType: "",
                    rank: ""));

                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(
                    connection: connection,
                    transaction: transaction,
                    schema: "tmjira",
                    table: "Connections",
                    column: "Token",
                    label: "",
                    informationType: "",
                    rank: ""));
            }
            catch (Exception)
            {
                //might not be installed , continue.
            }
        }
    }
}
