/*
 * Tags the AccountName column of tmcore.Tenants with a sensitivity classification on Up and
 * removes it on Down, both through MigrationHelper using the connection and transaction the runner
 * provides. Each callback wraps its helper call in an empty catch, so any exception raised while
 * adding or removing the classification is swallowed and the migration still completes.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202110282135)]
    [ExcludeFromCodeCoverage]
    public class Migration_202110282135_Security_Classify_Columns_tmcore : Migration
    {
        /// <summary>
        /// Execute.WithConnection defers the callback until the runner supplies a live connection
        /// and transaction.
        /// </summary>
        public override void Up() => Execute.WithConnection(AddSensitivityClassificationSql);

        public override void Down() => Execute.WithConnection(RemoveSensitivityClassificationSql);

        private void AddSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
        {
            try
            {
                // Passes label Highly Confidential, information type Financial and rank CRITICAL
                // for the AccountName column, named through nameof so it follows the entity
                // property.
                MigrationHelper.ExecuteAddSensitivityClassificationSql(
                this,
                new MigrationSecurityDto(
                    connection,
                    transaction,
                    schema: "tmcore",
                    table: "Tenants",
                    column: nameof(TenantEntity.AccountName),
                    label: "Highly Confidential",
                    informationType: "Financial",
                    rank: "CRITICAL"));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Targets the same schema, table and column as the add step, passing empty label,
        /// information type and rank strings.
        /// </summary>
        public void RemoveSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
        {
            try
            {
                MigrationHelper.ExecuteRemoveSensitivityClassificationSql(
                    this,
                    new MigrationSecurityDto(
                        connection,
                        transaction,
                        schema: "tmcore",
                        table: "Tenants",
                        column: nameof(TenantEntity.AccountName),
                        label: "",
                        informationType: "",
                        rank: ""));
            }
            catch
            {
            }
        }
    }
}
