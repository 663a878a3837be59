/*
 * Hands the BackgroundTasks table in the tmcore schema to the scheduler library's
 * MigrationBackgroundTaskAddScheduleSupport base class, which makes the schema change. This
 * subclass only supplies the table, the schema and the generic task and identifier types.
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
    [Migration(202210101200)]
    public class Migration_202210101200_AddScheduleIdColumnToBackgroundTasks
        : MigrationBackgroundTaskAddScheduleSupport<CoreBackgroundTaskInternal, Guid?, Guid?>
    {
        public Migration_202210101200_AddScheduleIdColumnToBackgroundTasks()
            : base("BackgroundTasks", "tmcore")
        {
        }
    }
}
