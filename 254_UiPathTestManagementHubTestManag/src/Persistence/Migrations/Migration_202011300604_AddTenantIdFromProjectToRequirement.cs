/*
 * Overrides only the table, schema and join column names for tmcore.Requirements and its ProjectId
 * column. Up and Down come from AddTenantIdFromProjectMigrationBase.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011300604)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011300604_AddTenantIdFromProjectToRequirement : AddTenantIdFromProjectMigrationBase
    {
        protected override string TableName => "Requirements";

        protected override string SchemaName => "tmcore";

        protected override string JoinColumnName => "ProjectId";
    }
}
