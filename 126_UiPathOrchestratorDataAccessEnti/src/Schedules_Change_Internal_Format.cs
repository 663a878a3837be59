/*
 * Rewrites the stored Quartz job data of every schedule into a new serialized form. Up first runs
 * a resource cleanup script, then GetSchedules reads each schedule's id and Quartz key over a
 * direct SqlConnection, and UpdateQuartzJobs builds a fresh JobDataMap per schedule and writes it
 * back with one update per row. Down runs only a script from the same resource folder and does not
 * rebuild the old job data.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.SqlClient;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using UiPath.Orchestrator.Core.BackgroundJobs.Process;
    using Clauses;
    using Quartz;
    using Quartz.Util;
    using Types;

    public sealed partial class Schedules_Change_Internal_Format : DbLegacyMigration
    {
        private class ScheduleData
        {
            public long ScheduleId { get; set; }

            public string QuartzKey { get; set; }
        }

        public override void Up()
        {
            Sql(TSql.GetSqlFromResouce("SchedulesChangeFormat", "CleanTargetRobots.sql"));
            var schedules = GetSchedules();
            UpdateQuartzJobs(schedules);
        }

        public override void Down()
        {
            Sql(TSql.GetSqlFromResouce("SchedulesChangeFormat", "DisableSchedules.sql"));
        }

        /// <summary>
        /// Serializes o with BinaryFormatter and returns the stream's full contents; after
        /// rewinding, a 300-byte stream yields ReadBytes(300), the whole payload.
        /// </summary>
        private static byte[] GetSerializedData(object o)
        {
            using (var memoryStream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(memoryStream, o);

                memoryStream.Seek(0, SeekOrigin.Begin);
                using (var reader = new BinaryReader(memoryStream))
                {
                    return reader.ReadBytes((int)memoryStream.Length);
                }
            }
        }

        private List<ScheduleData> GetSchedules()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var result = new List<ScheduleData>();
                using (var command = new SqlCommand(TSql.GetSqlFromResouce("SchedulesChangeFormat", "GetSchedules.sql"), connection))
                {
                    connection.Open();
                    var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Column 0 is read as bigint and column 1 as string, so GetSchedules.sql
                        // must return them in that order without NULLs, or the reader throws.
                        result.Add(new ScheduleData() { ScheduleId = reader.GetInt64(0), QuartzKey = reader.GetString(1) });
                    }

                    return result;
                }
            }
        }

        private void UpdateQuartzJobs(List<ScheduleData> schedules)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                using (var command = new SqlCommand(TSql.GetSqlFromResouce("SchedulesChangeFormat", "UpdateSchedule.sql"), connection))
                {
                    connection.Open();
                    // Both parameters are created once and only their values change per schedule;
                    // an empty list runs no update at all.
                    var quartzJobIdParam = command.Parameters.Add("@quartzJobId", System.Data.SqlDbType.VarChar);
                    var jobDataParam = command.Parameters.Add("@jobData", System.Data.SqlDbType.VarBinary);

                    foreach (var schedule in schedules)
                    {
                        quartzJobIdParam.Value = schedule.QuartzKey;

                        var dataMap = new JobDataMap();
                        dataMap.Add("AbpJobType", "UiPath.Core.BackgroundJobs.StartProcessJob, UiPath.Core");
                        // The map holds the job type string and a StartProcessJobArgs with only
                        // ScheduleId set, and is stored as a VarBinary blob.
                        dataMap.Add("AbpJobArgs", new StartProcessJobArgs() { ScheduleId = schedule.ScheduleId });
                        jobDataParam.Value = GetSerializedData(dataMap);

                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
