/*
 * Adds a non-nullable integer EncryptionType column to tmxray.Connections, defaulting to 0. As an
 * AutoReversingMigration, it needs no Down because the column deletion is derived from Up.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202009232000)]
    public class Migration_202009232000_AddEncryptionTypeToConnection : AutoReversingMigration
    {
        public override void Up() =>
            Create.Column("EncryptionType").OnTable("Connections").InSchema("tmxray")
                .AsInt32().NotNullable().WithDefaultValue(0);
    }
}
