using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Adds TenantId column to TestExecution table.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300609)]
public class Migration_202011300609_AddTenantIdFromProjectToTestExecution: AddTenantIdFromProjectMigrationBase
{
    /// <inheritdoc />
    protected override string TableName => "TestExecutions";
    /// <inheritdoc />
    protected override string SchemaName => "tmcore";
    /// <inheritdoc />
    protected override string JoinColumnName => "ProjectId";
}
