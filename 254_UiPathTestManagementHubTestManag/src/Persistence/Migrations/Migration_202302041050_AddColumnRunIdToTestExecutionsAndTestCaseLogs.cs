/*
 * Adds an integer RunId column to both tmcore.TestExecutions and tmcore.TestCaseLogs, and drops
 * both on rollback.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202302041050)]
[ExcludeFromCodeCoverage]
public class Migration_202302041050_AddColumnRunIdToTestExecutionsAndTestCaseLogs : Migration
{
    public override void Up()
    {
        // NOT NULL with default 1, so every execution stored before this migration counts as run
        // 1.
        Create.Column(nameof(TestExecutionEntity.RunId)).OnTable("TestExecutions")
           .InSchema("tmcore").AsInt32().NotNullable().WithDefaultValue(1);

        // Uses the same default of 1 as the executions table, so existing logs also start at run
        // 1.
        Create.Column(nameof(TestCaseLogEntity.RunId)).OnTable("TestCaseLogs")
           .InSchema("tmcore").AsInt32().NotNullable().WithDefaultValue(1);
    }

    public override void Down()
    {
        // Both columns are added in Up, so both are removed here.
        Delete.Column(nameof(TestExecutionEntity.RunId)).FromTable("TestExecutions").InSchema("tmcore");
        Delete.Column(nameof(TestCaseLogEntity.RunId)).FromTable("TestCaseLogs").InSchema("tmcore");
    }
}
