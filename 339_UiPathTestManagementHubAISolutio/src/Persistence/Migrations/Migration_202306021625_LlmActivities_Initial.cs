using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.AISolutions.Persistence.Migrations;

/// <summary>
/// Creates the LlmActivities table in "tmai" with the columns that MigrationConfig names.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202306021625)]
[ExcludeFromCodeCoverage]
public class Migration_202306021625_LlmActivities_Initial : Migration
{
    public override void Up()
    {
        Create.Table(MigrationConfig.TableLlmActivities).InSchema(MigrationConfig.Schema)
            .WithColumn(MigrationConfig.ColumnId).AsGuid().NotNullable().PrimaryKey().WithDefault(SystemMethods.NewSequentialId)
            .WithColumn(MigrationConfig.ColumnObjectId).AsGuid().NotNullable().Indexed()
            .WithColumn(MigrationConfig.ColumnObjectType).AsInt32().NotNullable()
            .WithColumn(MigrationConfig.ColumnProjectId).AsGuid().Nullable()
            .WithColumn(MigrationConfig.ColumnTenantId).AsGuid().NotNullable()
            .WithColumn(MigrationConfig.ColumnBackgroundTaskId).AsGuid().Nullable()
            .WithColumn(MigrationConfig.ColumnActivityStatus).AsInt32().NotNullable()
            .WithColumn(MigrationConfig.ColumnCreated).AsDateTime2().NotNullable().WithDefault(SystemMethods.CurrentUTCDateTime)
            .WithColumn(MigrationConfig.ColumnCreatedBy).AsGuid().Nullable()
            .WithColumn(MigrationConfig.ColumnResponse).AsString(int.MaxValue).Nullable();
    }

    public override void Down()
    {
        Delete.Table(MigrationConfig.TableLlmActivities).InSchema(MigrationConfig.Schema);
    }
}
