/*
 * Applies the scheduler library's migration that adds schedule support to
 * tmredmine.BackgroundTasks, typed by RedmineBackgroundTask with nullable Guid arguments. The base
 * class supplies Up and Down, since none are overridden here.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Persistence.Migrations;

using System;
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

using UiPath.Scheduler.FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202210101100L)]
[ExcludeFromCodeCoverage]
public class Migration_202210101100_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<RedmineBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// Passes the table name and schema that the base migration acts on.
    /// </summary>
    public Migration_202210101100_AddScheduleIdColumnToBackgroundTasks()
        : base("BackgroundTasks", "tmredmine")
    {
    }
}
