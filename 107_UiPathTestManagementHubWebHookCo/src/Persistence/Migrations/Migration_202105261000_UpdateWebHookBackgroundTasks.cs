/*
 * Adds deduplication-scope support to the BackgroundTasks table through the base class; its higher
 * migration number makes it run after the table is created.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.WebHook.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105261000)]
    public class Migration_202105261000_UpdateWebHookBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<WebHookBackgroundTask, Guid?, Guid?>
    {
        public Migration_202105261000_UpdateWebHookBackgroundTasks() : base("BackgroundTasks", Migration_202002071200_Initial.SCHEMA)
        {

        }
    }
}
