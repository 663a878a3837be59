/*
 * Hands the BackgroundTasks table and tenantmigrate schema to the scheduler base migration
 * MigrationBackgroundTaskAddScheduleSupport. Its version number orders it after the table creation
 * and the deduplication scope step, and its arguments must keep matching those migrations and the
 * DbContext.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.TenantMigration.Abstractions.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.TenantMigration.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202307052003, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307052003_AddScheduleIdColumnToBackgroundTask
        : MigrationBackgroundTaskAddScheduleSupport<TenantMigrationBackgroundTask, Guid?, Guid?>
    {
        public Migration_202307052003_AddScheduleIdColumnToBackgroundTask()
            : base("BackgroundTasks", "tenantmigrate")
        {
            
        }
    }
}
