/*
 * Configures AddTenantIdFromSourceMigrationBase for tmxray TestCases, pairing its ConnectionId
 * column with the Id column of tmxray Connections as the source table. Its version number is
 * higher than the migration that configures Connections, so FluentMigrator applies that one first.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012311300)]
    public class Migration_202012311300_AddTenantIdFromConnectionToTestCase : AddTenantIdFromSourceMigrationBase
    {
        /// <inheritdoc />
        protected override string TableName => "TestCases";

        /// <inheritdoc />
        protected override string SchemaName => "tmxray";

        /// <inheritdoc />
        protected override string JoinColumnName => "ConnectionId";

        /// <inheritdoc />
        protected override string SourceSchemaName => "tmxray";

        /// <inheritdoc />
        protected override string SourceTableName => "Connections";

        /// <inheritdoc />
        protected override string SourceJoinColumnName => "Id";
    }
}
