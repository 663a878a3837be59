/*
 * Creates the tmwebhook schema and its Connections table. Because the class derives from
 * AutoReversingMigration, the rollback is inferred from these Create calls.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.WebHook.Connector.Persistence.Migrations
{
    /// <summary>
    /// The migration number orders this run before the later background-task migrations, and the
    /// tags limit the environments it runs in.
    /// </summary>
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202002071200)]
    public class Migration_202002071200_Initial : AutoReversingMigration
    {
        /// <summary>
        /// Later migrations reuse this constant so the background-task table lands in the same
        /// schema.
        /// </summary>
        public const string SCHEMA = "tmwebhook";
        public const string TABLE_CONNECTIONS = "Connections";

        public override void Up()
        {
            Create.Schema(SCHEMA);

            // Column names come from nameof on the entity, so they follow the property names. The
            // enum columns are Int32, which matches the int conversions in the DbContext. The
            // default value and the unique constraint attach to Token, the column defined just
            // before them.
            Create.Table(TABLE_CONNECTIONS)
                .InSchema(SCHEMA)
                .WithColumn(nameof(Domain.WebHookConnectionEntity.Id)).AsGuid().NotNullable().PrimaryKey()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.PayloadUrl)).AsString().NotNullable()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.Secret)).AsString().NotNullable()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.TmProjectId)).AsGuid().NotNullable()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.AllowInsecureSsl)).AsBoolean().NotNullable()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.SupportsDefectStats)).AsBoolean().NotNullable()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.AuthenticationHeaderType)).AsInt32().NotNullable()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.EventTypes)).AsInt32().NotNullable()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.Token)).AsString().NotNullable()
                .WithDefaultValue(SystemMethods.NewGuid).Unique()
                .WithColumn(nameof(Domain.WebHookConnectionEntity.TenantId)).AsGuid().NotNullable();

        }
    }
}
