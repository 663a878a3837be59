/*
 * Creates the background task table for TenantMigrationBackgroundTask by giving the table name
 * BackgroundTasks and schema tenantmigrate to a scheduler library base migration. The DbContext
 * configures the same name and schema, so they must change together. Its version number orders it
 * after the schema migration.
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
    [Migration(202307052001, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307052001_AddTenantMigrationBackgroundTask 
        : MigrationBackgroundTaskCreateTable<TenantMigrationBackgroundTask, Guid?, Guid?>
    {
        public Migration_202307052001_AddTenantMigrationBackgroundTask()
            : base("BackgroundTasks", "tenantmigrate")
        {
            
        }
    }
}
