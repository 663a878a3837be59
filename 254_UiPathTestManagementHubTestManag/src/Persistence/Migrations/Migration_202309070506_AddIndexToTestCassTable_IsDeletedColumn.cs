/*
 * Adds an ascending index on the IsDeleted column of tmcore.TestCases, and Down drops it again by
 * the same name.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(nameof(MigrationTags.V1))]
[Tags(nameof(MigrationTags.Development), nameof(MigrationTags.Staging), nameof(MigrationTags.Production))]
[Migration(202309070506)]
[ExcludeFromCodeCoverage]
public class Migration_202309070506_AddIndexToTestCassTable_IsDeletedColumn : Migration
{
    private const string TableName = "TestCases";
    private const string SchemaName = "tmcore";
    private const string IndexName = "IX_TestCases_IsDeleted";

    public override void Up()
    {
        // The column name comes from nameof on the entity property, so renaming
        // TestCaseEntity.IsDeleted changes which column this index names.
        Create
            .Index(IndexName)
            .OnTable(TableName)
            .InSchema(SchemaName)
            .OnColumn(nameof(TestCaseEntity.IsDeleted))
            .Ascending();
    }

    public override void Down()
    {
        Delete
            .Index(IndexName)
            .OnTable(TableName)
            .InSchema(SchemaName);
    }
}
