namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.SqlClient;
    using System.Resources;
    using UiPath.Orchestrator.DataAccess.Common.Helpers;
    using UiPath.Orchestrator.DataAccess.Common.Util;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Types;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Quartz_Json_Serialization : DbLegacyMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Quartz_Json_Serialization));
        
        //         XA              XA              XA             //
        //                                                        //
        // BEWARE! Maximum number of commands in a SQL Batch is   //
        // 1000. The value below may be changed only if the      //
        // number of commands per batch doesn't exceed the limit. //
        //                                                        //
        //         XA              XA              XA             //
        private const int CommandBufferSize = 1000;

        private const string GetJobDetailsSql = @"
            SELECT [SCHED_NAME], [JOB_NAME], [JOB_GROUP], [JOB_DATA]
            FROM [quartz].[QRTZ_JOB_DETAILS]
            WHERE [JOB_DATA] IS NOT NULL";

        private const string SetJobDetailsSqlFormat = @"UPDATE [quartz].[QRTZ_JOB_DETAILS] SET [JOB_DATA] = @{0} WHERE [SCHED_NAME] = @{1} AND [JOB_NAME] = @{2} AND [JOB_GROUP] = @{3}";

        private const string GetCalendarSql = @"
            SELECT [SCHED_NAME], [CALENDAR_NAME], [CALENDAR]
            FROM [quartz].[QRTZ_CALENDARS]
            WHERE [CALENDAR] IS NOT NULL";

        private const string SetCalendarSqlFormat = @"UPDATE [quartz].[QRTZ_CALENDARS] SET [CALENDAR] = @{0} WHERE [SCHED_NAME] = @{1} AND [CALENDAR_NAME] = @{2}";

        private const string SetJobClassSqlFormat = @"UPDATE [quartz].[QRTZ_JOB_DETAILS] SET [JOB_CLASS_NAME] = '{0}'";

        public override void Up()
        {
            if (!SqlCommandsUtils.HasQuartzSchema(this.ConnectionString))
            {
                return;
            }

            string newJobClass = $"UiPath.Abp.Quartz.Jobs.AbpQuartzJob, UiPath.Orchestrator.Scheduling";
            this.Sql(string.Format(Quartz_Json_Serialization.SetJobClassSqlFormat, newJobClass));

            QuartzJobDataMigrator quartzJobDataMigrator = new QuartzJobDataMigrator();
            IEnumerable<JobDetail> jobDetails = this.GetJobDetails();
            foreach (var jobDetail in jobDetails)
            {
                jobDetail.JobData = quartzJobDataMigrator.ToJsonFormat(jobDetail.JobData);
            }

            this.SetJobDetails(jobDetails);

            QuartzCalendarMigrator quartzCalendarMigrator = new QuartzCalendarMigrator();
            IEnumerable<Calendar> calendars = this.GetCalendars();
            foreach (var calendar in calendars)
            {
                calendar.CalendarData = quartzCalendarMigrator.ToJsonFormat(calendar.CalendarData);
            }

            this.SetCalendars(calendars);
        }

        public override void Down()
        {
            if (!SqlCommandsUtils.HasQuartzSchema(this.ConnectionString))
            {
                return;
            }

            string oldJobClass = $"UiPath.Abp.Quartz.Jobs.AbpQuartzJob, UiPath.Abp.Quartz";
            this.Sql(string.Format(Quartz_Json_Serialization.SetJobClassSqlFormat, oldJobClass));

            QuartzJobDataMigrator quartzJobDataMigrator = new QuartzJobDataMigrator();
            IEnumerable<JobDetail> jobDetails = this.GetJobDetails();
            foreach (var jobDetail in jobDetails)
            {
                jobDetail.JobData = quartzJobDataMigrator.ToBinaryFormat(jobDetail.JobData);
            }

            this.SetJobDetails(jobDetails);

            QuartzCalendarMigrator quartzCalendarMigrator = new QuartzCalendarMigrator();
            IEnumerable<Calendar> calendars = this.GetCalendars();
            foreach (var calendar in calendars)
            {
                calendar.CalendarData = quartzCalendarMigrator.ToBinaryFormat(calendar.CalendarData);
            }

            this.SetCalendars(calendars);
        }

        private List<JobDetail> GetJobDetails()
        {
            List<JobDetail> jobDetails = new List<JobDetail>();

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(GetJobDetailsSql, sqlConnection))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            jobDetails.Add(new JobDetail
                            {
                                ScheduleName = reader.GetString(0),
                                JobName = reader.GetString(1),
                                JobGroup = reader.GetString(2),
                                JobData = reader[3] as byte[]
                            });
                        }
                    }
                }
            }

            return jobDetails;
        }

        private void SetJobDetails(IEnumerable<JobDetail> jobs)
        {
            SqlGenerator sqlGenerator = new SqlGenerator();
            CommandBuffer commandBuffer = new CommandBuffer();

            int i = 0;
            foreach (var job in jobs)
            {
                /*
                   The following DbParameter's Value property might receive: DBNull, byte[], string.
                   Explicitly declaring the expected type would error with cast exceptions if something
                   other than DBNull or the expected type is received.
                */
                var jobDataParameter = new SqlParameter($"jobData{++i}", SqlDbType.VarBinary);
                var scheduleNameParameter = new SqlParameter($"scheduleName{i}", SqlDbType.NVarChar);
                var jobNameParameter = new SqlParameter($"jobName{i}", SqlDbType.NVarChar);
                var jobGroupParameter = new SqlParameter($"jobGroup{i}", SqlDbType.NVarChar);

                jobDataParameter.Value = job.JobData;
                scheduleNameParameter.Value = job.ScheduleName;
                jobNameParameter.Value = job.JobName;
                jobGroupParameter.Value = job.JobGroup;

                string sqlStatement = string.Format(SetJobDetailsSqlFormat,
                    jobDataParameter.ParameterName,
                    scheduleNameParameter.ParameterName,
                    jobNameParameter.ParameterName,
                    jobGroupParameter.ParameterName);
                string executableSqlStatement = sqlGenerator.CreateExecutableSqlStatement(sqlStatement, CommandType.Text,
                    jobDataParameter, scheduleNameParameter, jobNameParameter, jobGroupParameter);
                commandBuffer.PushCommand(executableSqlStatement);
            }

            foreach (var batch in commandBuffer.GetBatches(CommandBufferSize))
            {
                this.Sql(batch);
            }
        }

        private List<Calendar> GetCalendars()
        {
            List<Calendar> calendars = new List<Calendar>();

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(GetCalendarSql, sqlConnection))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            calendars.Add(new Calendar
                            {
                                ScheduleName = reader.GetString(0),
                                CalendarName = reader.GetString(1),
                                CalendarData = reader[2] as byte[]
                            });
                        }
                    }
                }
            }

            return calendars;
        }

        private void SetCalendars(IEnumerable<Calendar> calendars)
        {
            SqlGenerator sqlGenerator = new SqlGenerator();
            CommandBuffer commandBuffer = new CommandBuffer();

            int i = 0;
            foreach (var calendar in calendars)
            {
                /*
                   The following DbParameter's Value property might receive: DBNull, byte[], string.
                   Explicitly declaring the expected type would error with cast exceptions if something 
                   other than DBNull or the expected type is received.
                */
                var calendarDataParameter = new SqlParameter($"calendar{++i}", SqlDbType.VarBinary);
                var scheduleNameParameter = new SqlParameter($"scheduleName{i}", SqlDbType.NVarChar);
                var calendarNameParameter = new SqlParameter($"calendarName{i}", SqlDbType.NVarChar);

                calendarDataParameter.Value = calendar.CalendarData;
                scheduleNameParameter.Value = calendar.ScheduleName;
                calendarNameParameter.Value = calendar.CalendarName;

                string sqlStatement = string.Format(SetCalendarSqlFormat, 
                    calendarDataParameter.ParameterName, 
                    scheduleNameParameter.ParameterName, 
                    calendarNameParameter.ParameterName);
                var executableSqlStatement = sqlGenerator.CreateExecutableSqlStatement(sqlStatement, CommandType.Text,
                    calendarDataParameter, scheduleNameParameter, calendarNameParameter);
                commandBuffer.PushCommand(executableSqlStatement);
            }

            foreach (var batch in commandBuffer.GetBatches(CommandBufferSize))
            {
                this.Sql(batch);
            }
        }

        private class JobDetail
        {
            public string ScheduleName { get; set; }
            public string JobName { get; set; }
            public string JobGroup { get; set; }
            public byte[] JobData { get; set; }
        }

        private class Calendar
        {
            public string ScheduleName { get; set; }
            public string CalendarName { get; set; }
            public byte[] CalendarData { get; set; }
        }

        string IMigrationMetadata.Id
        {
            get { return "201905161333123_Quartz_Json_Serialization"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
