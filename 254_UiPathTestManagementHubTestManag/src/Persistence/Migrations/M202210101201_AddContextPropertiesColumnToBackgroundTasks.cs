/*
 * Registers a FluentMigrator migration whose schema work is done by the scheduler library's base
 * class, pointed here at the BackgroundTasks table in the tmcore schema. Its version 202210101201
 * sorts it after the schedule-support migration 202210101200.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    [Migration(202210101201)]
    public class
        Migration_202210101201_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<
            CoreBackgroundTaskInternal, Guid?, Guid?>
    {
        public Migration_202210101201_AddContextPropertiesColumnToBackgroundTasks()
            : base("BackgroundTasks", "tmcore")
        {
        }
    }
}
