/*
 * Points the shared tenant-id base at tmjira.DefectRequirements and joins each row's ConnectionId
 * to tmjira.Connections.Id, the source table; like its two sibling migrations, it only supplies
 * names and leaves the work to the base class.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012311402)]
    public class Migration_202012311402_AddTenantIdFromConnectionToDefectRequirement : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "DefectRequirements";
        protected override string SchemaName => "tmjira";
        protected override string JoinColumnName => "ConnectionId";

        protected override string SourceSchemaName => "tmjira";
        protected override string SourceTableName => "Connections";
        protected override string SourceJoinColumnName => "Id";
    }
}
