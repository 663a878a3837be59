/*
 * Marks the PersonalAccessToken and Token columns of tmazdevops.Connections with a sensitivity
 * classification on Up and removes it on Down. Both directions run through Execute.WithConnection,
 * so the helper calls get the migration's connection and transaction. Each call describes one
 * column with a MigrationSecurityDto.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202110282131)]
[ExcludeFromCodeCoverage]
public class Migration_202110282131_Security_Classify_Columns_tmazdevops : Migration
{
    public override void Up()
    {
        Execute.WithConnection(AddSensitivityClassificationSql);
    }

    public override void Down()
    {
        Execute.WithConnection(RemoveSensitivityClassificationSql);
    }

    private void AddSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
    {
        // Any exception is caught and dropped. If the first column fails, the second is skipped
        // and the migration still completes.
        try
        {
            MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmazdevops", "Connections", "PersonalAccessToken", "Highly Confidential", "Other", "CRITICAL"));
            MigrationHelper.ExecuteAddSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmazdevops", "Connections", "Token", "Highly Confidential", "Other", "CRITICAL"));
        }
        catch (Exception) { }
    }

	public void RemoveSensitivityClassificationSql(IDbConnection connection, IDbTransaction transaction)
	{
        // Same catch-all as on Up, so a failure while removing the first classification skips the
        // second.
        try
        {
            MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmazdevops", "Connections", "PersonalAccessToken"));
            MigrationHelper.ExecuteRemoveSensitivityClassificationSql(this, new MigrationSecurityDto(connection, transaction, "tmazdevops", "Connections", "Token"));
        }
        catch (Exception) { }
    }
}
