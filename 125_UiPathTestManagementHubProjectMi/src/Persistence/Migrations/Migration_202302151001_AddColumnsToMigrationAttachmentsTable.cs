/*
 * Adds a Type classification and a nullable ExpiryTime to ProjectMigrationAttachments, then sets
 * Type on existing rows from their Folder and FileName. The UPDATE statements run in order after
 * the columns exist, and a later statement overwrites an earlier one where a row matches both.
 * Down drops both columns, which discards the classification.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302151001)]
[ExcludeFromCodeCoverage]
public class Migration_202302151001_AddColumnsToMigrationAttachmentsTable : Migration
{
    public override void Up()
    {
        // The default of AttachmentType.Other fills every existing row; rows that none of the
        // updates below match keep that value.
        Create
            .Column("Type")
            .OnTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments))
            .InSchema("tmprojectmigration")
            .AsInt32().NotNullable().WithDefaultValue((int)AttachmentType.Other);
        
        // Nullable with no default, so existing rows get no expiry time.
        Create
            .Column("ExpiryTime")
            .OnTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments))
            .InSchema("tmprojectmigration")
            .AsDateTime().Nullable();

        // The column name in the SQL comes from nameof(ProjectMigrationAttachment.Type) while the
        // Create call uses the literal "Type"; the two must stay equal. This first update marks
        // rows with an empty or null Folder as Json.
        Execute.Sql($"UPDATE [tmprojectmigration].[{nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments)}] SET {nameof(ProjectMigrationAttachment.Type)} = {(int)AttachmentType.Json} WHERE [{nameof(ProjectMigrationAttachment.Folder)}] = '' OR [{nameof(ProjectMigrationAttachment.Folder)}] IS NULL;");
        // Runs after the Json update, so a row named manifest.json with an empty Folder ends up as
        // Manifest, not Json.
        Execute.Sql($"UPDATE [tmprojectmigration].[{nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments)}] SET {nameof(ProjectMigrationAttachment.Type)} = {(int)AttachmentType.Manifest} WHERE [{nameof(ProjectMigrationAttachment.FileName)}] = 'manifest.json';");
        // LIKE 'objects/%' matches any Folder starting with "objects/", for example
        // "objects/testcases" becomes Entity.
        Execute.Sql($"UPDATE [tmprojectmigration].[{nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments)}] SET {nameof(ProjectMigrationAttachment.Type)} = {(int)AttachmentType.Entity} WHERE [{nameof(ProjectMigrationAttachment.Folder)}] Like 'objects/%';");
        // Folders starting with "attachments/" become Attachment; a folder matching neither
        // prefix, such as "logs/x", stays Other unless an earlier statement set it.
        Execute.Sql($"UPDATE [tmprojectmigration].[{nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments)}] SET {nameof(ProjectMigrationAttachment.Type)} = {(int)AttachmentType.Attachment} WHERE [{nameof(ProjectMigrationAttachment.Folder)}] Like 'attachments/%';");
    }

    public override void Down()
    {
        // Removing Type loses the classification that Up computed; running Up again rebuilds it
        // from Folder and FileName.
        Delete
            .Column("Type")
            .FromTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments))
            .InSchema("tmprojectmigration");
        
        Delete
            .Column("ExpiryTime")
            .FromTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationAttachments))
            .InSchema("tmprojectmigration");
    }
}
