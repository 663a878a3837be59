/*
 * Points AddTenantIdFromProjectMigrationBase at the tmrep.ExecutionResults table and its ProjectId
 * join column. The migration steps themselves come from that base class, since this class only
 * supplies these three names.
 */
using UiPath.TestManagementHub.Common.Database;
using FluentMigrator;

namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012071100, TransactionBehavior.Default)] //this number represents 20-12-07 11:00
    public class Migration_202012071100_AddTenantIdFromProjectToExecutionResult : AddTenantIdFromProjectMigrationBase
    {
        protected override string TableName => "ExecutionResults";
        protected override string SchemaName => "tmrep";
        protected override string JoinColumnName => "ProjectId";
    }
}
