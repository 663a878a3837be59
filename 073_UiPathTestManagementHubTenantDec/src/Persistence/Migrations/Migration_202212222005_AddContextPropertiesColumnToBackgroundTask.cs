/*
 * Applies the scheduler library's context-properties base migration to
 * tenantdecom.BackgroundTasks. The class adds no logic of its own; Up and Down come from the
 * generic base.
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
[Migration(202212222005, TransactionBehavior.None)]
public class Migration_202212222005_AddContextPropertiesColumnToBackgroundTask : MigrationBackgroundTasksAddContextPropertiesColumn<TenantDecommissionBackgroundTask, Guid?, Guid?>
{
    const string tableName = "BackgroundTasks";

    public Migration_202212222005_AddContextPropertiesColumnToBackgroundTask() : base(tableName, "tenantdecom")
    {
    }

}
