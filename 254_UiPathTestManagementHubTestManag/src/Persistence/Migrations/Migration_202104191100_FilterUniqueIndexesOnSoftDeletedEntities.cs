/*
 * Rebuilds the unique TenantId/ProjectPrefix indexes on Projects and ProjectSettings so they only
 * cover rows with IsDeleted = 0. For example, a soft-deleted project with a given prefix no longer
 * blocks a new live project with the same prefix in that tenant. Down restores the unfiltered
 * indexes.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags("Development", "Staging", "Production")]
[Migration(202104191100)]
public class Migration_202104191100_FilterUniqueIndexesOnSoftDeletedEntities : Migration
{
    public override void Up()
    {
        // The same index name is reused, so the old index must be dropped before it can be
        // recreated with a filter.
        Delete.Index("IX_Projects_TenantId_ProjectPrefix").OnTable("Projects").InSchema(MigrationConfig.SCHEMA);
        Create
            .Index("IX_Projects_TenantId_ProjectPrefix")
            .OnTable("Projects").InSchema(MigrationConfig.SCHEMA)
            .OnColumn(nameof(ProjectEntity.TenantId)).Ascending()
            .OnColumn(nameof(ProjectEntity.ProjectPrefix)).Ascending()
            .WithOptions().Unique()
            .WithOptions().Filter("IsDeleted = 0");

        // nameof on ProjectEntity only yields the strings TenantId and ProjectPrefix. The
        // ProjectSettings table must have columns with those names.
        Delete.Index("IX_ProjectSettings_TenantId_ProjectPrefix").OnTable("ProjectSettings").InSchema(MigrationConfig.SCHEMA);
        Create
            .Index("IX_ProjectSettings_TenantId_ProjectPrefix")
            .OnTable("ProjectSettings").InSchema(MigrationConfig.SCHEMA)
            .OnColumn(nameof(ProjectEntity.TenantId)).Ascending()
            .OnColumn(nameof(ProjectEntity.ProjectPrefix)).Ascending()
            .WithOptions().Unique()
            .WithOptions().Filter("IsDeleted = 0");
    }

    public override void Down()
    {
        // Recreating the unfiltered unique index fails if the table holds two rows, deleted or
        // not, with the same TenantId and ProjectPrefix.
        Delete.Index("IX_Projects_TenantId_ProjectPrefix").OnTable("Projects").InSchema(MigrationConfig.SCHEMA);
        Create
            .Index("IX_Projects_TenantId_ProjectPrefix")
            .OnTable("Projects").InSchema(MigrationConfig.SCHEMA)
            .OnColumn(nameof(ProjectEntity.TenantId)).Ascending()
            .OnColumn(nameof(ProjectEntity.ProjectPrefix)).Ascending()
            .WithOptions().Unique();

        Delete.Index("IX_ProjectSettings_TenantId_ProjectPrefix").OnTable("ProjectSettings").InSchema(MigrationConfig.SCHEMA);
        Create
            .Index("IX_ProjectSettings_TenantId_ProjectPrefix")
            .OnTable("ProjectSettings").InSchema(MigrationConfig.SCHEMA)
            .OnColumn(nameof(ProjectEntity.TenantId)).Ascending()
            .OnColumn(nameof(ProjectEntity.ProjectPrefix)).Ascending()
            .WithOptions().Unique();
    }
}
