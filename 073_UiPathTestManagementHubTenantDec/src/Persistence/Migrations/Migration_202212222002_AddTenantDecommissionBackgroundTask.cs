/*
 * Sets up tenantdecom.BackgroundTasks by passing the table name and schema to a generic
 * scheduler-library base migration typed by TenantDecommissionBackgroundTask and two nullable Guid
 * arguments. The base migration provides Up and Down.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.TenantDecommission.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Tags(Tags.V1)]
[Tags(Tags.Development, Tags.Staging, Tags.Production)]
[Migration(202212222002, TransactionBehavior.None)]
public class Migration_202212222002_AddTenantDecommissionBackgroundTask : MigrationBackgroundTaskCreateTable<TenantDecommissionBackgroundTask, Guid?, Guid?>
{
    const string tableName = "BackgroundTasks";

    public Migration_202212222002_AddTenantDecommissionBackgroundTask() : base(tableName, "tenantdecom")
    {
    }
}
