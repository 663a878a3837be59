/*
 * Applies the scheduler library's deduplication-scope migration to the tmatt.BackgroundTasks table
 * created at 202302051150. Its higher version number makes it run after that table is created.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Migration(202302051155L, TransactionBehavior.Default)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    public class Migration_202302051155_UpdateAttachmentBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<AttachmentBackgroundTask, Guid?, Guid?>
    {
        /// <summary>
        /// Up and Down come from the base class; only the table and schema are fixed here.
        /// </summary>
        public Migration_202302051155_UpdateAttachmentBackgroundTasks() : base("BackgroundTasks", "tmatt")
        {
        }
    }
}
