/*
 * Adds a nullable string SourceDetails column to the TestExecutions and TestSets tables and
 * redefines TestExecutionsView so it returns the new column. Down reverses this: it rewrites
 * Source values, drops both columns, then restores the earlier view.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Migration(202103081100)]
[Tags("Development", "Staging", "Production")]
public class Migration_202103081100_AddExternalSource : Migration
{
    public override void Up()
    {
        // Nullable, so existing rows need no value and the column can be added to a populated
        // table.
        Create.Column(nameof(TestExecutionEntity.SourceDetails))
            .OnTable("TestExecutions").InSchema(MigrationConfig.SCHEMA)
            .AsString().Nullable();

        Create.Column(nameof(TestSetEntity.SourceDetails))
            .OnTable("TestSets").InSchema(MigrationConfig.SCHEMA)
            .AsString().Nullable();

        // The view lists its columns explicitly, so a new table column only shows up once the view
        // is altered to select it.
        Execute.Sql(@"
                        ALTER VIEW [tmcore].[TestExecutionsView] AS
                        SELECT 
                            [Name],
                            [ProjectId],
                            [ExecutionStart],
                            [ExecutionFinished],
                            [Id],
                            [Description],
                            [ReportingDate],
                            [Source],
                            [SourceDetails],
                            [Status],
                            [Created],
                            [Updated]
                        FROM [tmcore].[TestExecutions]");
    }

    public override void Down()
    {
        // The enum values are cast to int and placed into the SQL text when the migration runs.
        // Every row marked ThirdParty becomes TestManager, so no row keeps that Source value once
        // its details column is gone.
        Execute.Sql($"UPDATE [tmcore].[TestExecutions] SET [Source] = {(int)Source.TestManager} WHERE [Source] = {(int)Source.ThirdParty};");
        Execute.Sql($"UPDATE [tmcore].[TestSets] SET [Source] = {(int)Source.TestManager} WHERE [Source] = {(int)Source.ThirdParty};");

        Delete.Column(nameof(TestExecutionEntity.SourceDetails))
            .FromTable("TestExecutions").InSchema(MigrationConfig.SCHEMA);
        Delete.Column(nameof(TestSetEntity.SourceDetails))
            .FromTable("TestSets").InSchema(MigrationConfig.SCHEMA);

        // Runs after the column drops and restores the column list without SourceDetails.
        Execute.Sql(@"
                        ALTER VIEW [tmcore].[TestExecutionsView] AS
                        SELECT 
                            [Name],
                            [ProjectId],
                            [ExecutionStart],
                            [ExecutionFinished],
                            [Id],
                            [Description],
                            [ReportingDate],
                            [Source],
                            [Status],
                            [Created],
                            [Updated]
                        FROM [tmcore].[TestExecutions]");
    }
}
