using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202301251000)]
[ExcludeFromCodeCoverage]
public class Migration_202301251000_Create_ObjectFilters_Initial : Migration
{
    private const string IndexName = "IX_ObjectFilters_ObjectId_TenantId_ProjectId";
    public override void Up()
    {
        // Every column is NOT NULL, so callers must supply creator, updater, timestamps and a
        // filter expression on every insert.
        Create
            .Table("ObjectFilters")
            .InSchema("tmcore")
            .WithColumn(nameof(ObjectFilterDefinition.Id)).AsGuid().NotNullable().PrimaryKey()
            .WithColumn(nameof(ObjectFilterDefinition.ObjectId)).AsGuid().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.ObjectType)).AsInt32().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.FilterType)).AsInt32().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.FilterExpression)).AsString().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.TenantId)).AsGuid().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.ProjectId)).AsGuid().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.Created)).AsDateTime().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.CreatedBy)).AsGuid().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.Updated)).AsDateTime().NotNullable()
            .WithColumn(nameof(ObjectFilterDefinition.UpdatedBy)).AsGuid().NotNullable();

        // Runs after the table exists, because the helper operates on the Id column that the
        // create statement defines.
        MigrationHelper.AddFastGuidForColumn(this, "tmcore", "ObjectFilters", nameof(ObjectFilterDefinition.Id));

        // Column order matters: lookups benefit only when they filter on ObjectId first, then
        // TenantId, then ProjectId.
        Create.Index(IndexName)
              .OnTable("ObjectFilters")
              .InSchema("tmcore")
              .OnColumn(nameof(ObjectFilterDefinition.ObjectId)).Ascending()
              .OnColumn(nameof(ObjectFilterDefinition.TenantId)).Ascending()
              .OnColumn(nameof(ObjectFilterDefinition.ProjectId)).Ascending();
    }

    public override void Down()
    {
        // Reverses Up in reverse order, taking off the helper's change to Id before the index and
        // table are dropped.
        MigrationHelper.RemoveFastGuidForColumn(this, "tmcore", "ObjectFilters", nameof(ObjectFilterDefinition.Id));
        Delete.Index(IndexName).OnTable("ObjectFilters").InSchema("tmcore");
        Delete.Table("ObjectFilters").InSchema("tmcore");
    }
}
