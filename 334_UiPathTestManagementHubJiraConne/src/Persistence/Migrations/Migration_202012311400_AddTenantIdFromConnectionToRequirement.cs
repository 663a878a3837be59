/*
 * Points the shared tenant-id base at tmjira.Requirements and joins each row's ConnectionId to the
 * Id of tmjira.Connections, the source table; this class only supplies the names, and the base
 * class does the work.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012311400)]
    public class Migration_202012311400_AddTenantIdFromConnectionToRequirement : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "Requirements";
        protected override string SchemaName => "tmjira";
        protected override string JoinColumnName => "ConnectionId";

        protected override string SourceSchemaName => "tmjira";
        protected override string SourceTableName => "Connections";
        protected override string SourceJoinColumnName => "Id";
    }
}
