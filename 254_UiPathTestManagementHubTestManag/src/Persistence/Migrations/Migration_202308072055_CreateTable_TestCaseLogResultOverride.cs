/*
 * Creates the tmcore TestCaseLogResultOverride table. For a test case log it holds the current
 * overridden result, a reason, who updated it and when, and tenant and project ids. After the
 * table exists, Up calls AddFastGuidForColumn on Id and CreateFk from TestCaseLogId to
 * TestCaseLogs.Id. Down calls RemoveFastGuidForColumn before dropping the table, which reverses
 * the order used in Up.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Migration(202308072055)]
[Tags(MigrationTags.V1, "Development", "Staging", "Production")]
public class Migration_202308072055_CreateTable_TestCaseLogResultOverride : Migration
{
    private const string SchemaName = "tmcore";
    private const string TestCaseLogsTableName = "TestCaseLogs";

    public override void Up()
    {
        // Every column is NOT NULL, and CurrentResult is the only one with a default, Result.None,
        // so inserts must supply all the other values.
        Create.Table(MigrationConfig.TableTestCaseLogResultOverride)
              .InSchema(SchemaName)
              .WithColumn(nameof(TestCaseLogResultOverrideEntity.Id))
              .AsGuid()
              .NotNullable()
              .PrimaryKey()
              .WithColumn(nameof(TestCaseLogResultOverrideEntity.TestCaseLogId))
              .AsGuid()
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverrideEntity.CurrentResult))
              .AsInt16()
              .NotNullable()
              .WithDefaultValue((int) Result.None)
              .WithColumn(nameof(TestCaseLogResultOverrideEntity.Reason))
              .AsString(int.MaxValue)
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverrideEntity.Updated))
              .AsDateTime()
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverrideEntity.UpdatedBy))
              .AsGuid()
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverrideEntity.TenantId))
              .AsGuid()
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverrideEntity.ProjectId))
              .AsGuid()
              .NotNullable();

        this.AddFastGuidForColumn(SchemaName, MigrationConfig.TableTestCaseLogResultOverride, nameof(TestCaseLogResultOverrideEntity.Id));

        // The key is created after the table and its TestCaseLogId column exist, and it points at
        // TestCaseLogs.Id.
        this.CreateFk(SchemaName, string.Empty, MigrationConfig.TableTestCaseLogResultOverride, nameof(TestCaseLogResultOverrideEntity.TestCaseLogId),
            TestCaseLogsTableName, nameof(TestCaseLogEntity.Id), false, true);
    }

    public override void Down()
    {
        // This runs before Delete.Table, mirroring Up in reverse.
        this.RemoveFastGuidForColumn(SchemaName, MigrationConfig.TableTestCaseLogResultOverride, nameof(TestCaseLogResultOverrideEntity.Id));

        Delete.Table(MigrationConfig.TableTestCaseLogResultOverride)
              .InSchema(SchemaName);
    }
}
