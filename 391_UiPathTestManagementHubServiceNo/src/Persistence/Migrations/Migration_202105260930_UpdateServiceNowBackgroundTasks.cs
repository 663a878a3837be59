/*
 * Applies the scheduler library's deduplication-scope migration to tmsnow.BackgroundTasks. The
 * table, schema and type arguments match those used by migration 202104051100, so both act on the
 * same table.
 */
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

using System;

using FluentMigrator;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202105260930L, TransactionBehavior.Default)]
    public class Migration_202105260930_UpdateServiceNowBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<ServiceNowBackgroundTask, Guid?, Guid?>
    {
        public Migration_202105260930_UpdateServiceNowBackgroundTasks() : base("BackgroundTasks", "tmsnow") { }
    }
}
