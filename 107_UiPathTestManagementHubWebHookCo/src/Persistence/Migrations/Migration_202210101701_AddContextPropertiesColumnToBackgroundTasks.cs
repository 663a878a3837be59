/*
 * Adds a context-properties column to the BackgroundTasks table in tmwebhook, and the class is
 * excluded from code-coverage measurement.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.WebHook.Connector.Persistence.Migrations
{
    /// <summary>
    /// Number 202210101701 puts this migration directly after the schedule-support one.
    /// </summary>
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202210101701)]
    [ExcludeFromCodeCoverage]
    public class Migration_202210101701_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<WebHookBackgroundTask, Guid?, Guid?>
    {
        public Migration_202210101701_AddContextPropertiesColumnToBackgroundTasks() : base("BackgroundTasks", Migration_202002071200_Initial.SCHEMA)
        { }
    }
}
