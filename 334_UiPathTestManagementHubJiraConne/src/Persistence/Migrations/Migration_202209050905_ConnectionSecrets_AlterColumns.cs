/*
 * Gives tmjira.ConnectionSecrets.Secret an explicit length of 2000 and keeps it NOT NULL; Down
 * returns it to the unsized AsString() type it had when the table was created.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202209050905)]
    [ExcludeFromCodeCoverage]
    public class Migration_202209050905_ConnectionSecrets_AlterColumns : Migration
    {
        public override void Up()
        {
            Alter.Table("ConnectionSecrets")
                .InSchema("tmjira")
                .AlterColumn("Secret").AsString(2000).NotNullable();
        }

        public override void Down()
        {
            // NotNullable is restated because an alter redefines the whole column, and leaving it
            // out could change nullability.
            Alter.Table("ConnectionSecrets")
                .InSchema("tmjira")
                .AlterColumn("Secret").AsString().NotNullable();
        }
    }
}
