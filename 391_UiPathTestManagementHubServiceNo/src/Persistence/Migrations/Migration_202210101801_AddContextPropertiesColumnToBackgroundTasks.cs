/*
 * Adds a context-properties column to tmsnow.BackgroundTasks through the scheduler library's
 * generic base. Its version is one above the schedule migration, so it runs after that migration,
 * against the same table and type arguments.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

using FluentMigrator;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202210101801L, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202210101801_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<ServiceNowBackgroundTask, Guid?, Guid?>
    {
        public Migration_202210101801_AddContextPropertiesColumnToBackgroundTasks()
            : base("BackgroundTasks", "tmsnow") { }
    }
}
