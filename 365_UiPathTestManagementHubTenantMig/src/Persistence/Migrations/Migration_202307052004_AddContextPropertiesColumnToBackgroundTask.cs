/*
 * Hands the BackgroundTasks table and tenantmigrate schema to the scheduler base migration
 * MigrationBackgroundTasksAddContextPropertiesColumn. Its version number makes it the last
 * background task change, ahead of the TenantMigrations table, and its arguments must keep
 * matching the earlier migrations and the DbContext configuration.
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
    [Migration(202307052004, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307052004_AddContextPropertiesColumnToBackgroundTask
        : MigrationBackgroundTasksAddContextPropertiesColumn<TenantMigrationBackgroundTask, Guid?, Guid?>
    {
        public Migration_202307052004_AddContextPropertiesColumnToBackgroundTask()
            : base("BackgroundTasks", "tenantmigrate")
        {
            
        }
    }
}
