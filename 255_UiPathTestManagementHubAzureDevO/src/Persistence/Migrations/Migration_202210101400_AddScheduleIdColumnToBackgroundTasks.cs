/*
 * Applies the scheduler library's MigrationBackgroundTaskAddScheduleSupport step to
 * tmazdevops.BackgroundTasks, passing only the table and schema names. It uses the same type
 * arguments as the earlier BackgroundTasks migrations and is excluded from coverage reports.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202210101400)]
[ExcludeFromCodeCoverage]
public class Migration_202210101400_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<AzureDevOpsBackgroundTask, Guid?, Guid?> 
{
    public Migration_202210101400_AddScheduleIdColumnToBackgroundTasks() : base("BackgroundTasks", "tmazdevops") { }

}
