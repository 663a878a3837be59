/*
 * Applies the scheduler library's MigrationBackgroundTasksAddContextPropertiesColumn step to
 * tmazdevops.BackgroundTasks with the same type arguments as the earlier BackgroundTasks
 * migrations. Version 202210101401 makes it run directly after 202210101400.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202210101401)]
[ExcludeFromCodeCoverage]
public class Migration_202210101401_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<AzureDevOpsBackgroundTask, Guid?, Guid?> 
{
    public Migration_202210101401_AddContextPropertiesColumnToBackgroundTasks() : base("BackgroundTasks", "tmazdevops") { }

}
