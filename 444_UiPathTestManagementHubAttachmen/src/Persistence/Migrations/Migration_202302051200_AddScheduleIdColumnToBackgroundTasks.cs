/*
 * Applies the scheduler library's schedule-support migration to tmatt.BackgroundTasks, running
 * after the deduplication step at 202302051155.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Migration(202302051200L, TransactionBehavior.Default)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    public class Migration_202302051200_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<AttachmentBackgroundTask, Guid?, Guid?>
    {
        /// <summary>
        /// Must pass the same table name, schema and type arguments as the 202302051150 migration,
        /// or the change would be aimed at a table that migration did not create.
        /// </summary>
        public Migration_202302051200_AddScheduleIdColumnToBackgroundTasks() : base("BackgroundTasks", "tmatt")
        {
        }
    }
}
