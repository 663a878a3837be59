/*
 * The migration steps come from AddTenantIdFromProjectMigrationBase. This class supplies only the
 * target: the Connections table in tmazdevops, with TmProjectId as the join column.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011300501)]
    public class Migration_202011300501_AddTenantIdFromProjectToAzureDevOpsConnection : AddTenantIdFromProjectMigrationBase
    {
        protected override string TableName => "Connections";
        protected override string SchemaName => "tmazdevops";
        protected override string JoinColumnName => "TmProjectId";
    }
}
