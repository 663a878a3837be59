/*
 * Adds a context-properties column to tmxray.BackgroundTasks through the scheduler library's base
 * class. Its number places it directly after the schedule-support migration 202210101600, with the
 * same type arguments.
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
    [Migration(202210101601)]
    [ExcludeFromCodeCoverage]
    public class Migration_202210101601_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<XRayBackgroundTask, Guid?, Guid?>
    {
        public Migration_202210101601_AddContextPropertiesColumnToBackgroundTasks()
            : base("BackgroundTasks", "tmxray")
        {
        }
    }
}
