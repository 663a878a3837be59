/*
 * Changes the length of the CloudApiToken column in tmjira.Connections, keeping it nullable in
 * both directions.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302010506)]
[ExcludeFromCodeCoverage]
public class Migration_202302010506_Connection_IncreaseSize_CloudApiTokenColumn : FluentMigrator.Migration
{
    /// <summary>
    /// Widens the column to a 2000-character string.
    /// </summary>
    public override void Up()
    {
        this.Alter.Table("Connections")
            .InSchema("tmjira")
            .AlterColumn("CloudApiToken").AsString(2000).Nullable();
    }

    /// <summary>
    /// AsString() with no size returns to FluentMigrator's default string length. SQL Server
    /// refuses the change if any stored token is longer than that.
    /// </summary>
    public override void Down()
    {
        this.Alter.Table("Connections")
            .InSchema("tmjira")
            .AlterColumn("CloudApiToken").AsString().Nullable();
    }
}
