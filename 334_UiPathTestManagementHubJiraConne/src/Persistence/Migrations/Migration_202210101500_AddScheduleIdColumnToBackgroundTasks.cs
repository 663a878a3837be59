/*
 * FluentMigrator migration that applies the schedule-support base class to the BackgroundTasks
 * table in the tmjira schema, typed on JiraBackgroundTask.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202210101500)]
[ExcludeFromCodeCoverage]
public class Migration_202210101500_AddScheduleIdColumnToBackgroundTasks
    : MigrationBackgroundTaskAddScheduleSupport<JiraBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// The base class does all the work. Only the table name and schema are passed.
    /// </summary>
    public Migration_202210101500_AddScheduleIdColumnToBackgroundTasks()
        : base(
            tableName: "BackgroundTasks",
            tableSchema: "tmjira")
    {
    }
}
