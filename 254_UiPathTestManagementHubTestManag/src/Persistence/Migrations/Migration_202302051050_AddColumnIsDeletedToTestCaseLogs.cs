/*
 * Adds a NOT NULL IsDeleted flag to tmcore.TestCaseLogs and drops it again on rollback.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202302051050)]
[ExcludeFromCodeCoverage]
public class Migration_202302051050_AddColumnIsDeletedToTestCaseLogs : Migration
{
    public override void Up()
    {
        // Default 0 marks every log that already exists as not deleted when the column is added.
        Create.Column(nameof(TestCaseLogEntity.IsDeleted)).OnTable("TestCaseLogs")
           .InSchema("tmcore").AsBoolean().NotNullable().WithDefaultValue(0);
    }

    public override void Down()
    {
        Delete.Column(nameof(TestCaseLogEntity.IsDeleted)).FromTable("TestCaseLogs").InSchema("tmcore");
    }
}
