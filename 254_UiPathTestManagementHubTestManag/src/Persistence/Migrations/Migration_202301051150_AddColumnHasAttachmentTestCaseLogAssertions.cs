/*
 * Adds a HasAttachment flag to tmcore.TestCaseLogAssertions and drops it again on rollback.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202301051150)]
[ExcludeFromCodeCoverage]
public class Migration_202301051150_AddColumnHasAttachmentTestCaseLogAssertions : Migration
{
    public override void Up()
    {
        // NOT NULL with default 0, so every assertion row that exists before this migration reads
        // as having no attachment.
        Create.Column(nameof(TestCaseLogAssertionEntity.HasAttachment)).OnTable("TestCaseLogAssertions")
           .InSchema("tmcore").AsBoolean().NotNullable().WithDefaultValue(0);
    }

    public override void Down()
    {
        Delete.Column(nameof(TestCaseLogAssertionEntity.HasAttachment)).FromTable("TestCaseLogAssertions").InSchema("tmcore");
    }
}
