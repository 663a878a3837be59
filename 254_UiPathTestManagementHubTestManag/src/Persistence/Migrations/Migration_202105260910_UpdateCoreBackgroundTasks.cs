/*
 * Applies the deduplication-scope change from the shared background-task migration base to
 * tmcore.BackgroundTasks, typed by CoreBackgroundTaskInternal and two nullable Guid parameters;
 * the constructor supplies only the table and schema names.
 */
using System;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [FluentMigrator.Tags("V1")]
    [FluentMigrator.Tags("Development", "Staging", "Production")]
    [FluentMigrator.Migration(202105260910)]
    public class Migration_202105260910_UpdateCoreBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<CoreBackgroundTaskInternal, Guid?, Guid?>
    {
        public Migration_202105260910_UpdateCoreBackgroundTasks()
            : base("BackgroundTasks", "tmcore")
        {
        }
    }
}
