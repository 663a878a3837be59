/*
 * Configures AddTenantIdFromProjectMigrationBase for the tmxray Connections table, joining on its
 * TmProjectId column. Only the table, schema and join column are supplied here; the migration
 * steps themselves come from the base class.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011300502)]
    public class Migration_202011300502_AddTenantIdFromProjectToXRayConnection : AddTenantIdFromProjectMigrationBase
    {
        /// <inheritdoc />
        protected override string TableName => "Connections";

        /// <inheritdoc />
        protected override string SchemaName => "tmxray";

        /// <inheritdoc />
        protected override string JoinColumnName => "TmProjectId";
    }
}
