/*
 * Adds a nullable SynchronizationComplete flag with a default of false to tmcore.TestCaseLogs and
 * drops it on rollback.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202302021553)]
public class Migration_202302021553_AddSyncCompleteColumnToTestCaseLogsTable : Migration
{
    public override void Up()
    {
        // Because the column is nullable, it can hold null as well as true and false.
        Create.Column(nameof(TestCaseLogEntity.SynchronizationComplete)).OnTable("TestCaseLogs")
           .InSchema("tmcore").AsBoolean().Nullable().WithDefaultValue(false);
    }

    public override void Down()
    {
        Delete.Column(nameof(TestCaseLogEntity.SynchronizationComplete)).FromTable("TestCaseLogs").InSchema("tmcore");
    }
}
