/*
 * Creates the BackgroundTasks table in the tmazdevops schema through the scheduler library's
 * MigrationBackgroundTaskCreateTable base. The base is typed by AzureDevOpsBackgroundTask and two
 * nullable Guid arguments, and the constructor passes only the table and schema names.
 */
using System;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [global::FluentMigrator.Tags("V1")]
    [global::FluentMigrator.Tags("Development", "Staging", "Production")]
    [global::FluentMigrator.Migration(202104051000)]
    public class Migration_202104051000_AddAzureDevOpsBackgroundTasks : MigrationBackgroundTaskCreateTable<AzureDevOpsBackgroundTask, Guid?, Guid?>
    {
        public Migration_202104051000_AddAzureDevOpsBackgroundTasks()
            : base("BackgroundTasks", "tmazdevops") { }
    }
}
