/*
 * Points the shared tenant-id base at tmjira.Defects and joins each defect's ConnectionId to
 * tmjira.Connections.Id, the source table; only the names are supplied here, and the base class
 * does the work.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012311401)]
    public class Migration_202012311401_AddTenantIdFromConnectionToDefect : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "Defects";
        protected override string SchemaName => "tmjira";
        protected override string JoinColumnName => "ConnectionId";

        protected override string SourceSchemaName => "tmjira";
        protected override string SourceTableName => "Connections";
        protected override string SourceJoinColumnName => "Id";
    }
}
