/*
 * Creates the tmcore.BackgroundTaskSchedules table for CoreBackgroundSchedule through the
 * library's base migration, and adds a table sequence alongside it.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(nameof(MigrationTags.V1))]
[Tags(nameof(MigrationTags.Development), nameof(MigrationTags.Staging), nameof(MigrationTags.Production))]
[Migration(202309012002)]
[ExcludeFromCodeCoverage]
public class Migration_202309012002_AddSchedule : MigrationBackgroundTaskScheduleCreateTable<CoreBackgroundSchedule, Guid?>
{
    private const string TableName = "BackgroundTaskSchedules";
    private const string SequenceName = "BackgroundTaskSchedules_Seq";
    private const string TableSchema = "tmcore";

    public Migration_202309012002_AddSchedule()
        : base(TableName, TableSchema)
    {
    }

    public override void Up()
    {
        // The sequence is created before the base creates the table. Down reverses that order,
        // removing the table first and then the sequence.
        MigrationHelper.AddTableSequence(this, TableSchema, TableName);

        base.Up();
    }

    public override void Down()
    {
        base.Down();
        // Down deletes by SequenceName, so that constant must match the name AddTableSequence
        // creates for TableName.
        Delete.Sequence(SequenceName).InSchema(_tableSchema!);
    }
}
