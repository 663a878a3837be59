/*
 * Points the shared tenant-id migration base at the Connections table in schema tmjira, with
 * TmProjectId as the column it joins on; the base class does all the work.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011300503)]
    public class Migration_202011300503_AddTenantIdFromProjectToJiraConnection : AddTenantIdFromProjectMigrationBase
    {
        protected override string TableName => "Connections";
        protected override string SchemaName => "tmjira";
        protected override string JoinColumnName => "TmProjectId";
    }
}
