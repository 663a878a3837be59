/*
 * Creates the BackgroundTasks table for WebHookBackgroundTask in the tmwebhook schema; the
 * inherited base class defines the columns.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.WebHook.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202104281000)]
    public class Migration_202104281000_AddWebHookBackgroundTasks : MigrationBackgroundTaskCreateTable<WebHookBackgroundTask, Guid?, Guid?>
    {
        /// <summary>
        /// This table name must match the one given to ConfigureBackgroundTasks in the DbContext.
        /// </summary>
        public Migration_202104281000_AddWebHookBackgroundTasks() : base("BackgroundTasks", Migration_202002071200_Initial.SCHEMA)
        {

        }
    }
}
