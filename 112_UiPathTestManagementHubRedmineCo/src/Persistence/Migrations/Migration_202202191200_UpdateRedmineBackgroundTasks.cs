/*
 * Adds the scheduler library's deduplication scope to the same tmredmine BackgroundTasks table.
 * Its version number orders it after the migration that creates that table, which must already
 * exist.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Redmine.Connector.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202202191200)]
public class Migration_202202191200_UpdateRedmineBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<RedmineBackgroundTask, Guid?, Guid?>
{
    public Migration_202202191200_UpdateRedmineBackgroundTasks() : base("BackgroundTasks", "tmredmine")
    {
    }
}
