/*
 * Reads the cron expression stored for one trigger of the system scheduler's internal group
 * directly from the Quartz tables, without going through the scheduler API.
 */
using System.Data.SqlClient;

namespace UiPath.Orchestrator.Scheduling.Database
{
    public static class QuartzSystemTriggers
    {
        /// <summary>
        /// The schema, scheduler and group names are constants joined into the text, and only the
        /// trigger name is a parameter. NOLOCK lets the read go ahead without waiting on locks, so
        /// it may see uncommitted rows.
        /// </summary>
        private static readonly string CronExpressionQuery = @"
            SELECT CRON_EXPRESSION
            FROM " + Constants.SchemaName + @".QRTZ_CRON_TRIGGERS WITH (NOLOCK) 
            WHERE SCHED_NAME = '" + Constants.SystemSchedulerInstanceName + @"'
	            AND TRIGGER_GROUP = '" + Constants.OrchestratorSystemGroupName + @"'
	            AND TRIGGER_NAME = @triggerName";

        public static string GetCronExpression(string connectionString, string triggerName)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var command = new SqlCommand(CronExpressionQuery, connection))
                {
                    command.Parameters.Add(new SqlParameter("@triggerName", triggerName));
                    // Returns null when no row matches.
                    return command.ExecuteScalar() as string;
                }
            }
        }
    }
}
