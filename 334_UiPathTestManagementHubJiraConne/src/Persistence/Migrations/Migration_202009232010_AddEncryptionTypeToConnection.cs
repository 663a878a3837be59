/*
 * Adds a required integer EncryptionType column to Connections in the tmjira schema.
 * AutoReversingMigration derives Down from Up by dropping the column, and the 0 default fills
 * existing rows.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202009232010)]
    public class Migration_202009232010_AddEncryptionTypeToConnection : AutoReversingMigration
    {
        public override void Up()
        {
            Create.Column("EncryptionType").OnTable("Connections").InSchema("tmjira")
            .AsInt32()
            .NotNullable()
            .WithDefaultValue(0);
        }
    }
}
