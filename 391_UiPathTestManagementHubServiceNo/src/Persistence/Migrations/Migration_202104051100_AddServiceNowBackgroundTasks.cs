/*
 * Creates the tmsnow.BackgroundTasks table through the scheduler library's generic base, typed for
 * ServiceNowBackgroundTask with two nullable Guid arguments. The constructor only supplies the
 * table and schema names.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using System;

    using UiPath.Scheduler.FluentMigrator.SqlServer;
    using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

    using FluentMigrator;

    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202104051100L, TransactionBehavior.Default)]
    public class Migration_202104051100_AddServiceNowBackgroundTasks : MigrationBackgroundTaskCreateTable<ServiceNowBackgroundTask, Guid?, Guid?>
    {
        public Migration_202104051100_AddServiceNowBackgroundTasks()
            : base("BackgroundTasks", "tmsnow") { }
    }
}
