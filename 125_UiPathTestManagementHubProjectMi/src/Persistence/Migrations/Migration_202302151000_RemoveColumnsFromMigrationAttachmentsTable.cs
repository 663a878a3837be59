/*
 * Drops the IsChunk column from ProjectMigrationAttachments, and re-adds it on rollback.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302151000)]
[ExcludeFromCodeCoverage]
public class Migration_202302151000_RemoveColumnsFromMigrationAttachmentsTable : Migration
{
    public override void Up()
    {
        Delete
            .Column("IsChunk")
            .FromTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments))
            .InSchema("tmprojectmigration");
    }

    public override void Down()
    {
        // Rolling back recreates the column as a non-null boolean defaulting to false, so every
        // existing row gets false whatever it held before the drop.
        Create
            .Column("IsChunk")
            .OnTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments))
            .InSchema("tmprojectmigration")
            .AsBoolean()
            .NotNullable().WithDefaultValue(false);
    }
}
