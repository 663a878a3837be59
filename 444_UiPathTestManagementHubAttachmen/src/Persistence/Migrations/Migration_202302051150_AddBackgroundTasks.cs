/*
 * Creates the tmatt.BackgroundTasks table for AttachmentBackgroundTask through the scheduler
 * library's base migration. The migrations at 202302051155, 1200 and 1205 work on this same table,
 * so this version must run first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Migration(202302051150L, TransactionBehavior.Default)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    public class Migration_202302051150_AddBackgroundTasks : MigrationBackgroundTaskCreateTable<AttachmentBackgroundTask, Guid?, Guid?>
    {
        public Migration_202302051150_AddBackgroundTasks() : base("BackgroundTasks", "tmatt")
        {
        }
    }
}
