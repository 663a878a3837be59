using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Adds TenantId column to Defect table.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300611)]
public class Migration_202011300611_AddTenantIdFromProjectToDefect: AddTenantIdFromProjectMigrationBase
{
    /// <inheritdoc />
    protected override string TableName => "Defects";
    /// <inheritdoc />
    protected override string SchemaName => "tmcore";
    /// <inheritdoc />
    protected override string JoinColumnName => "ProjectId";
}
