using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Adds TenantId column to Connector table.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300614)]
public class Migration_202011300614_AddTenantIdFromProjectToConnector: AddTenantIdFromProjectMigrationBase
{
    /// <inheritdoc />
    protected override string TableName => "Connectors";
    /// <inheritdoc />
    protected override string SchemaName => "tmcore";
    /// <inheritdoc />
    protected override string JoinColumnName => "ProjectId";
}
