/*
 * Applies the scheduler library's deduplication-scope base migration to
 * tenantdecom.BackgroundTasks. The constructor only names the table and schema, and every schema
 * change comes from the generic base.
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
[Migration(202212222003, TransactionBehavior.None)]
public class Migration_202212222003_UpdateTenantDecommissionBackgroundTask : MigrationBackgroundTaskAddDeduplicationScope<TenantDecommissionBackgroundTask, Guid?, Guid?>
{
    const string tableName = "BackgroundTasks";

    public Migration_202212222003_UpdateTenantDecommissionBackgroundTask() : base(tableName, "tenantdecom")
    {
    }

}
