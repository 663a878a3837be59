/*
 * Creates the BackgroundTasks table in schema tmxray for XRayBackgroundTask through the scheduler
 * library's base class. Both remaining generic arguments are nullable Guid.
 */
using System;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202104051200)]
    public class Migration_202104051200_AddXRayBackgroundTasks : MigrationBackgroundTaskCreateTable<XRayBackgroundTask, Guid?, Guid?>
    {
        public Migration_202104051200_AddXRayBackgroundTasks()
            : base("BackgroundTasks", "tmxray")
        {
        }
    }
}
