/*
 * Creates tmcore.ObjectFilters, where each row holds a filter expression, an integer object type
 * and an integer filter type for one object in a tenant and project, plus created and updated
 * audit columns. Up defines the table, then passes the Id column to
 * MigrationHelper.AddFastGuidForColumn, then adds a composite index. Down undoes the three steps
 * in reverse order: the helper call first, then the index, then the table.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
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
    /// <summary>
    /// Shared by Up and Down, so the index that is dropped is the one that was created.
    /// </summary>
    private const string IndexName = "IX_ObjectFilters_ObjectId_TenantId_ProjectId";
    public override void Up()
    {
        Create
            .Table("ObjectFilters")
            .InSchema("tmcore")
            .WithColumn(nameof(ObjectFilterEntity.Id)).AsGuid().NotNullable().PrimaryKey()
            .WithColumn(nameof(ObjectFilterEntity.ObjectId)).AsGuid().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.ObjectType)).AsInt32().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.FilterType)).AsInt32().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.FilterExpression)).AsString().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.TenantId)).AsGuid().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.ProjectId)).AsGuid().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.Created)).AsDateTime().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.CreatedBy)).AsGuid().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.Updated)).AsDateTime().NotNullable()
            .WithColumn(nameof(ObjectFilterEntity.UpdatedBy)).AsGuid().NotNullable();

        // Runs after the table is defined, so the Id column it is given already exists.
        MigrationHelper.AddFastGuidForColumn(this, "tmcore", "ObjectFilters", nameof(ObjectFilterEntity.Id));

        // Index key order is ObjectId, TenantId, ProjectId, so lookups on ObjectId alone or on
        // ObjectId and TenantId can use it as a prefix.
        Create.Index(IndexName)
              .OnTable("ObjectFilters")
              .InSchema("tmcore")
              .OnColumn(nameof(ObjectFilterEntity.ObjectId)).Ascending()
              .OnColumn(nameof(ObjectFilterEntity.TenantId)).Ascending()
              .OnColumn(nameof(ObjectFilterEntity.ProjectId)).Ascending();
    }

    public override void Down()
    {
        // Reverses the helper step while the table and its Id column still exist.
        MigrationHelper.RemoveFastGuidForColumn(this, "tmcore", "ObjectFilters", nameof(ObjectFilterEntity.Id));
        // The index is dropped before the table it belongs to.
        Delete.Index(IndexName).OnTable("ObjectFilters").InSchema("tmcore");
        Delete.Table("ObjectFilters").InSchema("tmcore");
    }
}
