/*
 * Adds schedule support to the BackgroundTasks table in the tmprojectmigration schema. The
 * inherited scheduler migration base class does all the work, typed by
 * ProjectMigrationBackgroundTask and two nullable Guid parameters.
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
    [Migration(202210101000)]
    [ExcludeFromCodeCoverage]
    public class Migration_202210101000_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<ProjectMigrationBackgroundTask,Guid?,Guid?>
    {
        /// <summary>
        /// Supplies the table name and schema that the base migration acts on.
        /// </summary>
        public Migration_202210101000_AddScheduleIdColumnToBackgroundTasks()
            : base("BackgroundTasks", "tmprojectmigration")
        {
        }
    }
}
