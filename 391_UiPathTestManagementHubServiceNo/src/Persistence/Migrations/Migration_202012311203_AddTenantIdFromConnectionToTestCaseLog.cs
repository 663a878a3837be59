/*
 * Configures the shared tenant-id-from-source migration for tmsnow.TestCaseLogs, with
 * tmsnow.Connections as the source. The join pairs TestCaseLogs.ConnectionId with Connections.Id.
 * This is the last of the four tenant migrations by version.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using FluentMigrator;

    using UiPath.TestManagementHub.Common.Database;

    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202012311203, TransactionBehavior.Default)]
    public class Migration_202012311203_AddTenantIdFromConnectionToTestCaseLog : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "TestCaseLogs";

        protected override string SchemaName => "tmsnow";

        protected override string JoinColumnName => "ConnectionId";

        protected override string SourceSchemaName => "tmsnow";

        protected override string SourceTableName => "Connections";

        protected override string SourceJoinColumnName => "Id";
    }
}
