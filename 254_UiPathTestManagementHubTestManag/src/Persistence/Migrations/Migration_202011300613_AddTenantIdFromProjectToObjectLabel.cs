using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Adds TenantId column to ObjectLabel table.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300613)]
public class Migration_202011300613_AddTenantIdFromProjectToObjectLabel: AddTenantIdFromProjectMigrationBase
{
    /// <inheritdoc />
    protected override string TableName => "ObjectLabels";
    /// <inheritdoc />
    protected override string SchemaName => "tmcore";
    /// <inheritdoc />
    protected override string JoinColumnName => "ProjectId";
}
