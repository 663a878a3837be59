/*
 * Reuses AddTenantIdMigrationBase for tmcore.Projects. This class supplies only the table and
 * schema names, which the base reads through the overridden properties, and passes
 * MigrationSettings on to the base constructor.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202009251345)]
    public class Migration_202009251345_AddTenantIdToProject : AddTenantIdMigrationBase
    {
        protected override string TableName => "Projects";

        protected override string SchemaName => "tmcore";

        public Migration_202009251345_AddTenantIdToProject(MigrationSettings settings)
           : base(settings)
        {
        }
    }
}
