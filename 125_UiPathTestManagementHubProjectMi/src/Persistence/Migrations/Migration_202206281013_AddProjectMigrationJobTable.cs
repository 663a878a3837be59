/*
 * Creates the ProjectMigrationJobs table in tmprojectmigration, with one row per migration job.
 * The row holds its status, its package metadata, its timestamps and its owning project and
 * tenant. After creating the table, Up applies the fast-guid helper to the Id key. Down undoes the
 * two steps in reverse order.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags(TestManagementHubConsts.MigrationTags.V1)]
[Tags(TestManagementHubConsts.MigrationTags.Development, TestManagementHubConsts.MigrationTags.Staging, TestManagementHubConsts.MigrationTags.Production)]
[Migration(202206281013)]
[ExcludeFromCodeCoverage]
public class Migration_202206281013_AddProjectMigrationJobTable : Migration
{
    public override void Up()
    {
        // ObjectCountDetails, ProjectDetails and Options hold JSON produced by the DbContext
        // converters. That text must fit 2048, 1024 and 1024 characters, because SQL Server
        // rejects longer strings on write.
        Create
            .Table("ProjectMigrationJobs")
            .InSchema("tmprojectmigration")
            .WithColumn("Id").AsGuid().PrimaryKey()
            .WithColumn("Type").AsInt32().NotNullable()
            .WithColumn("Status").AsInt32().NotNullable()
            .WithColumn("ObjectCountDetails").AsString(2048).NotNullable().WithDefaultValue(string.Empty)
            .WithColumn("ProjectDetails").AsString(1024).NotNullable().WithDefaultValue(string.Empty)
            .WithColumn("Options").AsString(1024).NotNullable().WithDefaultValue(string.Empty)
            .WithColumn("SchemaVersion").AsString(128).NotNullable().WithDefaultValue(string.Empty)
            .WithColumn("TMPackageId").AsGuid().NotNullable()
            .WithColumn("PackageName").AsString(256).Nullable().WithDefaultValue(string.Empty)
            .WithColumn("PackageSize").AsInt64().NotNullable().WithDefaultValue(0)
            .WithColumn("ChunkSize").AsInt32().NotNullable().WithDefaultValue(0)
            .WithColumn("RetryCount").AsInt32().NotNullable().WithDefaultValue(0)
            .WithColumn("PurgeStatus").AsInt32().NotNullable()
            .WithColumn("Details").AsString(5000).Nullable().WithDefaultValue(string.Empty)
            .WithColumn("Created").AsDateTime().NotNullable()
            .WithColumn("Updated").AsDateTime().NotNullable()
            .WithColumn("ExecutionStarted").AsDateTime().Nullable()
            .WithColumn("ExecutionFinished").AsDateTime().Nullable()
            .WithColumn("CreatedBy").AsGuid().Nullable()
            .WithColumn("UpdatedBy").AsGuid().Nullable()
            .WithColumn("ProjectId").AsGuid().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable();

        // This runs after Create, so the table and its Id column already exist when the helper
        // refers to them.
        MigrationHelper.AddFastGuidForColumn(this,
            "tmprojectmigration",
            "ProjectMigrationJobs",
            "Id");
    }

    /// <summary>
    /// The attachments migration adds a foreign key to this table's Id. Its higher version means
    /// FluentMigrator rolls it back first, so the table is free to drop here.
    /// </summary>
    public override void Down()
    {
        // The helper is undone before the table is dropped, which mirrors the order used in Up.
        MigrationHelper.RemoveFastGuidForColumn(
            this,
            "tmprojectmigration",
            "ProjectMigrationJobs",
            "Id");

        Delete
            .Table("ProjectMigrationJobs")
            .InSchema("tmprojectmigration");
    }
}
