/*
 * Applies the scheduler library's migration that adds a context properties column to
 * tmredmine.BackgroundTasks, typed by RedmineBackgroundTask. Its version is one higher than the
 * schedule support migration, so it runs after it.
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
[Migration(202210101101L)]
[ExcludeFromCodeCoverage]
public class Migration_202210101101_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<RedmineBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// Passes the table name and schema that the inherited Up and Down act on.
    /// </summary>
    public Migration_202210101101_AddContextPropertiesColumnToBackgroundTasks()
        : base("BackgroundTasks", "tmredmine")
    {
    }
}
