/*
 * Finds enabled, non-deleted schedules whose stored cron text Quartz's
 * CronExpression.IsValidExpression rejects, and disables them directly in the database. The read,
 * each per-schedule disable batch and the commit all run in one SQL transaction on one connection.
 * An exception before the commit therefore leaves nothing changed once the transaction is
 * disposed. For example, a stored five-field expression such as '* * * * *' fails Quartz's check,
 * which needs a seconds field, so that schedule is disabled and returned.
 */
using Quartz;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace UiPath.Orchestrator.Scheduling.Validators
{
    public static class SchedulesCronExpressionValidator
    {
        /// <summary>
        /// The column order must match the ordinals read in GetScheduleCrons.
        /// </summary>
        private static readonly string GetSchedulesCronQuery = @"
            SELECT
                [TenantId] as TenantId,
                [Id] AS ScheduleId,
                [Name] AS ScheduleName,
                [StartProcessCron] AS CronExpression
            FROM [dbo].[ProcessSchedules]
            WHERE [Enabled] <> 0 AND [IsDeleted] <> 1";

        /// <summary>
        /// The locked select takes the scheduler's TRIGGER_ACCESS row and holds it until the
        /// transaction ends. Cron trigger rows are deleted before their trigger rows, and job rows
        /// last, each matched through the schedule's ExternalJobKey. The schedule is then marked
        /// disabled.
        /// </summary>
        private static readonly string DisableScheduleCronQuery = @"
            SELECT * FROM QUARTZ.QRTZ_LOCKS WITH (UPDLOCK,ROWLOCK) WHERE SCHED_NAME = 'UIPATHQUARTZSCHEDULER' AND LOCK_NAME = 'TRIGGER_ACCESS'

            DELETE ct
            FROM [quartz].[QRTZ_CRON_TRIGGERS] ct
            INNER JOIN [quartz].[QRTZ_TRIGGERS] t ON t.TRIGGER_NAME = ct.TRIGGER_NAME
            INNER JOIN [dbo].[ProcessSchedules] p ON p.ExternalJobKey = t.JOB_NAME
            WHERE p.Id = @scheduleId

            DELETE t
            FROM [quartz].[QRTZ_TRIGGERS] t
            INNER JOIN [dbo].[ProcessSchedules] p ON p.ExternalJobKey = t.JOB_NAME
            WHERE p.Id = @scheduleId

            DELETE j
            FROM [quartz].[QRTZ_JOB_DETAILS] j
            INNER JOIN [dbo].[ProcessSchedules] p ON p.ExternalJobKey = j.JOB_NAME
            WHERE p.Id = @scheduleId

            UPDATE [dbo].[ProcessSchedules]
            SET [Enabled] = 0
            WHERE Id = @scheduleId";

        private const string ScheduleIdParam = "@scheduleId";

        /// <summary>
        /// Disable schedules with invalid Quartz cron expression.
        /// </summary>
        /// <param name="connectionString">The ConnectionString used to connect to the Orchestrator's Primary DB.</param>
        /// <returns>List of schedule cron expressions that had a valid format, but returned invalid expressions when validated in Quartz</returns>
        public static List<ScheduleCron> DisableSchedulesWithInvalidQuartzCronExpressions(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var schedulesWithInvalidCronExpressions = GetScheduleCrons(connection, transaction).Where(c => !CronExpression.IsValidExpression(c.CronExpression)).ToList();
                    DisableSchedules(connection, schedulesWithInvalidCronExpressions, transaction);
                    transaction.Commit();

                    return schedulesWithInvalidCronExpressions;
                }
            }
        }

        private static List<ScheduleCron> GetScheduleCrons(SqlConnection connection, SqlTransaction transaction)
        {
            using (var command = new SqlCommand(GetSchedulesCronQuery, connection, transaction))
            {
                using (var reader = command.ExecuteReader())
                {
                    var schedules = new List<ScheduleCron>();
                    while (reader.Read())
                    {
                        var schedule = new ScheduleCron
                        {
                            TenantId = reader.GetInt32(0),
                            ScheduleId = reader.GetInt64(1),
                            ScheduleName = reader.GetString(2),
                            CronExpression = reader.GetString(3)
                        };
                        schedules.Add(schedule);
                    }
                    return schedules;
                }
            }
        }

        private static void DisableSchedules(SqlConnection connection, List<ScheduleCron> schedules, SqlTransaction transaction)
        {
            using (var command = new SqlCommand(DisableScheduleCronQuery, connection, transaction))
            {
                // One command and parameter are reused, with only the value changing per schedule;
                // an empty list runs no statement, yet the transaction is still committed.
                var param = command.Parameters.Add(ScheduleIdParam, SqlDbType.BigInt);
                foreach (var schedule in schedules)
                {
                    param.Value = schedule.ScheduleId;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
