/*
 * Adds a tenant identifier to SearchIndex in tmsrch by giving the shared tenant-id migration base
 * the table and schema names; the settings object goes straight to the base constructor.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;
using static UiPath.TestManagementHub.Common.Database.CustomTokenGenerator;

namespace UiPath.TestManagementHub.Search.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(StageTag.Development, StageTag.Staging, StageTag.Production)]
    [Migration(202009251245)]
    public class Migration_202009251245_AddTenantIdToSearchIndexes : AddTenantIdMigrationBase
    {
        public Migration_202009251245_AddTenantIdToSearchIndexes(MigrationSettings settings) : base(settings)
        {
        }

        protected override string TableName => "SearchIndex";
        protected override string SchemaName => "tmsrch";
    }
}
