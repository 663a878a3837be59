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
        Create.Table(nameof(TestCaseLogResultOverride))
              .InSchema(SchemaName)
              .WithColumn(nameof(TestCaseLogResultOverride.Id))
              .AsGuid()
              .NotNullable()
              .PrimaryKey()
              .WithColumn(nameof(TestCaseLogResultOverride.TestCaseLogId))
              .AsGuid()
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverride.CurrentResult))
              .AsInt16()
              .NotNullable()
              .WithDefaultValue((int) DefaultTestCaseLogOverrideResult.None)
              .WithColumn(nameof(TestCaseLogResultOverride.Reason))
              .AsString(int.MaxValue)
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverride.Updated))
              .AsDateTime()
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverride.UpdatedBy))
              .AsGuid()
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverride.TenantId))
              .AsGuid()
              .NotNullable()
              .WithColumn(nameof(TestCaseLogResultOverride.ProjectId))
              .AsGuid()
              .NotNullable();

        // Registered after the table exists because it targets the Id column created above.
        this.AddFastGuidForColumn(SchemaName, nameof(TestCaseLogResultOverride), nameof(TestCaseLogResultOverride.Id));

        // Foreign key from TestCaseLogId to TestCaseLogs.Id, so every override must point at an
        // existing log.
        this.CreateFk(SchemaName, string.Empty, nameof(TestCaseLogResultOverride), nameof(TestCaseLogResultOverride.TestCaseLogId),
            TestCaseLogsTableName, nameof(TestCaseLog.Id), false, true);
    }

    /// <summary>
    /// The id generation hook is removed before the table is dropped, reversing the order of Up.
    /// </summary>
    public override void Down()
    {
        this.RemoveFastGuidForColumn(SchemaName, nameof(TestCaseLogResultOverride), nameof(TestCaseLogResultOverride.Id));

        Delete.Table(nameof(TestCaseLogResultOverride))
              .InSchema(SchemaName);
    }
}
