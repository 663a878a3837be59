/*
 * Hands AddTenantIdFromSourceMigrationBase the target table tmxray.TestExecutions and the source
 * table tmxray.Connections, joined where TestExecutions.ConnectionId equals Connections.Id. The
 * base class does the work from these six names.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012311301)]
    public class Migration_202012311301_AddTenantIdFromConnectionToTestExecution : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "TestExecutions";
        protected override string SchemaName => "tmxray";
        protected override string JoinColumnName => "ConnectionId";
        protected override string SourceSchemaName => "tmxray";
        protected override string SourceTableName => "Connections";
        protected override string SourceJoinColumnName => "Id";
    }
}
