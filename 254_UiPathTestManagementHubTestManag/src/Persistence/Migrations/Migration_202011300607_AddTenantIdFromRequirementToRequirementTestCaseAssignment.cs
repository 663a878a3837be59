using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Adds TenantId column from Requirement to RequirementTestCaseAssignment table.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300607)]
public class Migration_202011300607_AddTenantIdFromRequirementToRequirementTestCaseAssignment : AddTenantIdFromSourceMigrationBase
{
    /// <inheritdoc />
    protected override string TableName => "RequirementTestCaseAssignments";
    /// <inheritdoc />
    protected override string SchemaName => "tmcore";
    /// <inheritdoc />
    protected override string JoinColumnName => "RequirementId";
    /// <inheritdoc />
    protected override string SourceSchemaName => "tmcore";
    /// <inheritdoc />
    protected override string SourceTableName => "Requirements";
    /// <inheritdoc />
    protected override string SourceJoinColumnName => "Id";
}
