/*
 * Adds schedule support to the BackgroundTasks table in tmwebhook through the base class, and the
 * class is excluded from code-coverage measurement.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.WebHook.Connector.Persistence.Migrations
{
    /// <summary>
    /// The number is one lower than the context-properties migration, so this one runs first.
    /// </summary>
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202210101700)]
    [ExcludeFromCodeCoverage]
    public class Migration_202210101700_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<WebHookBackgroundTask, Guid?, Guid?>
    {
        public Migration_202210101700_AddScheduleIdColumnToBackgroundTasks() : base("BackgroundTasks", Migration_202002071200_Initial.SCHEMA)
        {

        }
    }
}
