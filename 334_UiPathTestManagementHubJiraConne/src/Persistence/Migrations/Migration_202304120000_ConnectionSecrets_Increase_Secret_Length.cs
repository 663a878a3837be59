/*
 * Changes the length of the Secret column in tmjira.ConnectionSecrets, keeping it non-nullable.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202304120000)]
[ExcludeFromCodeCoverage]
public class Migration_202304120000_ConnectionSecrets_Increase_Secret_Length : FluentMigrator.Migration
{
    /// <summary>
    /// nvarchar(max) removes the 2000-character limit.
    /// </summary>
    public override void Up()
    {
        this.Alter.Table("ConnectionSecrets")
            .InSchema("tmjira")
            .AlterColumn("Secret").AsCustom("nvarchar(max)").NotNullable();
    }

    /// <summary>
    /// Restores the 2000-character limit. SQL Server rejects this while any secret is longer.
    /// </summary>
    public override void Down()
    {
        this.Alter.Table("ConnectionSecrets")
            .InSchema("tmjira")
            .AlterColumn("Secret").AsString(2000).NotNullable();
    }
}
