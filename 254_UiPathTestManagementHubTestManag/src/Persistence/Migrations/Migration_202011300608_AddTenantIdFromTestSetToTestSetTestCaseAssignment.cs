using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Adds TenantId column from TestSet to TestSetTestCaseAssignment table.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300608)]
public class Migration_202011300608_AddTenantIdFromTestSetToTestSetTestCaseAssignment : AddTenantIdFromSourceMigrationBase
{
    /// <inheritdoc />
    protected override string TableName => "TestSetTestCaseAssignments";
    /// <inheritdoc />
    protected override string SchemaName => "tmcore";
    /// <inheritdoc />
    protected override string JoinColumnName => "TestSetId";
    /// <inheritdoc />
    protected override string SourceSchemaName => "tmcore";
    /// <inheritdoc />
    protected override string SourceTableName => "TestSets";
    /// <inheritdoc />
    protected override string SourceJoinColumnName => "Id";
}
