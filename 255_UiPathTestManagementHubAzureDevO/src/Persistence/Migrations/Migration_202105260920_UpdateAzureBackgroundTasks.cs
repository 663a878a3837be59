/*
 * Applies the scheduler library's MigrationBackgroundTaskAddDeduplicationScope step to
 * tmazdevops.BackgroundTasks. It uses the same type arguments as the migration that created the
 * table, and its later version number makes it run after that one.
 */
using System;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [global::FluentMigrator.Tags("V1")]
    [global::FluentMigrator.Tags("Development", "Staging", "Production")]
    [global::FluentMigrator.Migration(202105260920)]
    public class Migration_202105260920_UpdateAzureBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<AzureDevOpsBackgroundTask, Guid?, Guid?>
    {
        public Migration_202105260920_UpdateAzureBackgroundTasks()
            : base("BackgroundTasks", "tmazdevops") { }
    }
}
