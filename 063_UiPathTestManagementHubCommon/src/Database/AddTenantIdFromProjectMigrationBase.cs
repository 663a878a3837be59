/*
 * Sets the tenant source to the Projects table in the tmcore schema, matched on its Id column.
 */
namespace UiPath.TestManagementHub.Common.Database;

public abstract class AddTenantIdFromProjectMigrationBase : AddTenantIdFromSourceMigrationBase
{
    protected override string SourceSchemaName => "tmcore";

    protected override string SourceTableName => "Projects";

    protected override string SourceJoinColumnName => "Id";
}
