/*
 * Applies the scheduler library's schedule-support base migration to tenantdecom.BackgroundTasks.
 * It uses the same entity and Guid? type arguments as the earlier BackgroundTasks migrations, and
 * only the table and schema are supplied here.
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
[Migration(202212222004, TransactionBehavior.None)]
public class Migration_202212222004_AddScheduleIdColumnToBackgroundTask : MigrationBackgroundTaskAddScheduleSupport<TenantDecommissionBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// This is the same table name the other BackgroundTasks migrations and the DbContext mapping
    /// use, so every change lands on one table.
    /// </summary>
    const string tableName = "BackgroundTasks";

    public Migration_202212222004_AddScheduleIdColumnToBackgroundTask() : base(tableName, "tenantdecom")
    {
    }

}
