/*
 * Creates the ProjectMigrationAttachments table, where each row records one file belonging to a
 * migration job: its name, size, folder, storage location and whether it is a chunk. Up creates
 * the table, applies the fast-guid helper to Id, adds a unique index and then links each row to
 * its job with a foreign key. Down removes the helper and drops the table.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags(TestManagementHubConsts.MigrationTags.V1)]
[Tags(TestManagementHubConsts.MigrationTags.Development, TestManagementHubConsts.MigrationTags.Staging, TestManagementHubConsts.MigrationTags.Production)]
[Migration(202206281014)]
[ExcludeFromCodeCoverage]
public class Migration_202206281014_AddProjectMigrationAttachmentsTable : Migration
{
    /// <summary>
    /// Keeps the constraint name in one field so the foreign key step refers to the same value
    /// wherever it is used.
    /// </summary>
    private readonly string _fK_ProjectMigrationAttachments_ProjectMigrationJob = "FK_ProjectMigrationAttachments_ProjectMigrationJobs_Id";
        
    public override void Up()
    {
        Create
            .Table("ProjectMigrationAttachments")
            .InSchema("tmprojectmigration")
            .WithColumn("Id").AsGuid().PrimaryKey()
            .WithColumn("FileName").AsString(256).NotNullable()
            .WithColumn("FileSize").AsInt64().NotNullable()
            .WithColumn("Folder").AsString(256).NotNullable().WithDefaultValue(string.Empty)
            .WithColumn("IsChunk").AsBoolean().NotNullable()
            .WithColumn("Location").AsString(1024).NotNullable().WithDefaultValue(string.Empty)
            .WithColumn("StorageClientProviderType").AsInt32().NotNullable()
            .WithColumn("ProjectMigrationJobId").AsGuid().NotNullable()
            .WithColumn("Created").AsDateTime().NotNullable()
            .WithColumn("CreatedBy").AsGuid().Nullable()
            .WithColumn("ProjectId").AsGuid().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable();

        MigrationHelper.AddFastGuidForColumn(this,
            "tmprojectmigration",
            "ProjectMigrationAttachments",
            "Id");

        // No two rows in one job can share the same file name, size and folder. Folder defaults to
        // empty, so for example two root-level files named a.zip with 100 bytes each in the same
        // job would collide. A file with the same name in a different folder or job would not.
        Create
            .Index("IX_Unique_ProjectMigrationAttachments")
            .OnTable("ProjectMigrationAttachments")
            .InSchema("tmprojectmigration")
            .OnColumn("FileName").Ascending()
            .OnColumn("FileSize").Ascending()
            .OnColumn("Folder").Ascending()
            .OnColumn("ProjectMigrationJobId").Ascending()
            .WithOptions().Unique()
            ;
            
        // The key points at ProjectMigrationJobs.Id, which the earlier version 202206281013
        // creates. Adding it last means the table and the index already exist.
        MigrationHelper.CreateFk(this,
            "tmprojectmigration",
            _fK_ProjectMigrationAttachments_ProjectMigrationJob,
            "ProjectMigrationAttachments",
            "ProjectMigrationJobId",
            "ProjectMigrationJobs",
            "Id");
    }

    public override void Down()
    {
        MigrationHelper.RemoveFastGuidForColumn(
            this,
            "tmprojectmigration",
            "ProjectMigrationAttachments",
            "Id");

        // In SQL Server, dropping the table also removes its index and foreign key, so neither is
        // dropped separately.
        Delete
            .Table("ProjectMigrationAttachments")
            .InSchema("tmprojectmigration");
    }
}
