/*
 * Applies the scheduler library's deduplication-scope change to tmxray.BackgroundTasks, with the
 * same XRayBackgroundTask and nullable Guid type arguments as the migration that created that
 * table.
 */
using System;

using FluentMigrator;

using UiPath.Scheduler.FluentMigrator.SqlServer;

using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105260940)]
    public class Migration_202105260940_UpdateXRayBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<XRayBackgroundTask, Guid?, Guid?>
    {
        public Migration_202105260940_UpdateXRayBackgroundTasks()
            : base("BackgroundTasks", "tmxray")
        {
        }
    }
}
