using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Adds TenantId column from TestCase to TestCaseLog table.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300610)]
public class Migration_202011300610_AddTenantIdFromTestCaseToTestCaseLog : AddTenantIdFromSourceMigrationBase
{
    /// <inheritdoc />
    protected override string TableName => "TestCaseLogs";
    /// <inheritdoc />
    protected override string SchemaName => "tmcore";
    /// <inheritdoc />
    protected override string JoinColumnName => "TestCaseId";
    /// <inheritdoc />
    protected override string SourceSchemaName => "tmcore";
    /// <inheritdoc />
    protected override string SourceTableName => "TestCases";
    /// <inheritdoc />
    protected override string SourceJoinColumnName => "Id";
}
