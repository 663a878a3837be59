/*
 * Applies the scheduler library's deduplication-scope migration to the Jira background task table,
 * typed by JiraBackgroundTask and two nullable Guid type arguments.
 */
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105260950)]
    public class Migration_202105260950_UpdateJiraBackgroundTasks : MigrationBackgroundTaskAddDeduplicationScope<JiraBackgroundTask, Guid?, Guid?>
    {
        /// <summary>
        /// Passes the table name and the tmjira schema to the base class, which does all the work.
        /// </summary>
        public Migration_202105260950_UpdateJiraBackgroundTasks() : base("BackgroundTasks", "tmjira") { }
    }
}
