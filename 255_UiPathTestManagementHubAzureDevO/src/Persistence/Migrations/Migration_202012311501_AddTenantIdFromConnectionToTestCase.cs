/*
 * The migration steps come from AddTenantIdFromSourceMigrationBase. It targets TestCases and joins
 * TestCases.ConnectionId to tmazdevops.Connections.Id as the source. FluentMigrator runs it after
 * 202011300501, the migration that targets Connections.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012311501)]
    public class Migration_202012311501_AddTenantIdFromConnectionToTestCase : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "TestCases";
        protected override string SchemaName => "tmazdevops";
        protected override string JoinColumnName => "ConnectionId";
        protected override string SourceSchemaName => "tmazdevops";
        protected override string SourceTableName => "Connections";
        protected override string SourceJoinColumnName => "Id";
    }
}
