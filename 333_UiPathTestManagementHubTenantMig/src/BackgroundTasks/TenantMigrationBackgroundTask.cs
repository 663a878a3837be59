/*
 * Declares the scheduler background task type for tenant migration maintenance. Through the
 * aliases, both its argument and its result are a nullable Guid. Beside it sits a separate class
 * that groups a tenant id, a correlation id and a callback URL.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using TenantMigrationMaintenanceArgsType = System.Nullable<System.Guid>;
using TenantMigrationMaintenanceResultType = System.Nullable<System.Guid>;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.BackgroundTasks
{
    public class TenantMigrationBackgroundTask : BackgroundTaskInfo<TenantMigrationMaintenanceArgsType, TenantMigrationMaintenanceResultType>
    {
    }

    public class TenantMigrationMaintenanceBackgroundTaskArgs
    {
        public Guid TenantId { get; set; }

        public string MigrationCorrelationId { get; set; }

        public string CallbackUrl { get; set; }
    }
}
