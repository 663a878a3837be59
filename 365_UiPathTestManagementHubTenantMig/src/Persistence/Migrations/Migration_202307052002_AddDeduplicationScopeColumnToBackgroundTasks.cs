/*
 * Hands the same BackgroundTasks table and tenantmigrate schema to the scheduler base migration
 * MigrationBackgroundTaskAddDeduplicationScope. Its version number places it after migration
 * 202307052001, which creates the table, and its arguments must stay in step with that migration
 * and the DbContext.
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
    [Migration(202307052002, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307052002_AddDeduplicationScopeColumnToBackgroundTasks
        : MigrationBackgroundTaskAddDeduplicationScope<TenantMigrationBackgroundTask, Guid?, Guid?>
    {
        public Migration_202307052002_AddDeduplicationScopeColumnToBackgroundTasks()
            : base("BackgroundTasks", "tenantmigrate")
        {
            
        }
    }
}
