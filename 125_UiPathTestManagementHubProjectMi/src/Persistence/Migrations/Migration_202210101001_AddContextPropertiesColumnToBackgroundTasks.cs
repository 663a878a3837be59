/*
 * Adds a context properties column to the BackgroundTasks table in the tmprojectmigration schema.
 * The work is done by the inherited scheduler base class, typed by ProjectMigrationBackgroundTask
 * and two nullable Guid parameters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202210101001)]
    [ExcludeFromCodeCoverage]
    public class Migration_202210101001_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<ProjectMigrationBackgroundTask,Guid?,Guid?>
    {
        /// <summary>
        /// The table name and schema passed here must match those used by migration 202210101000.
        /// </summary>
        public Migration_202210101001_AddContextPropertiesColumnToBackgroundTasks()
            : base("BackgroundTasks", "tmprojectmigration")
        {
        }
    }
}
