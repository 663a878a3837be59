/*
 * Configures the shared tenant-id-from-project migration for tmsnow.Connections. The base class
 * does all the work using these three values, with TmProjectId as the join column.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using FluentMigrator;

    using UiPath.TestManagementHub.Common.Database;

    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202011300500, TransactionBehavior.Default)]
    public class Migration_202011300500_AddTenantIdFromProjectToServiceNowConnection : AddTenantIdFromProjectMigrationBase
    {
        protected override string TableName => "Connections";

        protected override string SchemaName => "tmsnow";

        protected override string JoinColumnName => "TmProjectId";
    }
}
