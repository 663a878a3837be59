/*
 * Applies the scheduler library's context-properties column migration to tmatt.BackgroundTasks. At
 * version 202302051205 it is the last of the four migrations on that table.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Migration(202302051205L, TransactionBehavior.Default)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    public class Migration_202302051205_AddContextPropertiesColumnToBackgroundTasks : MigrationBackgroundTasksAddContextPropertiesColumn<AttachmentBackgroundTask, Guid?, Guid?>
    {
        /// <summary>
        /// The base class does the work; this constructor only names the table and schema.
        /// </summary>
        public Migration_202302051205_AddContextPropertiesColumnToBackgroundTasks() : base("BackgroundTasks", "tmatt")
        {
        }
    }
}
