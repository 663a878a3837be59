/*
 * Adds schedule support to tmxray.BackgroundTasks through the scheduler library's base class, with
 * the same XRayBackgroundTask and nullable Guid type arguments used when the table was created.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

using UiPath.Scheduler.FluentMigrator.SqlServer;

using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202210101600)]
    [ExcludeFromCodeCoverage]
    public class Migration_202210101600_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<XRayBackgroundTask, Guid?, Guid?>
    {
        public Migration_202210101600_AddScheduleIdColumnToBackgroundTasks()
            : base("BackgroundTasks", "tmxray")
        {
        }
    }
}
