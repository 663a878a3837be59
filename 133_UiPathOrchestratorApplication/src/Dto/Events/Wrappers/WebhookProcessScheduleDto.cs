/*
 * Webhook snapshot of a process schedule. The constructor copies values from the schedule once, so
 * later changes to the schedule object do not show in the payload. Release and environment fields
 * are filled only when the schedule has a release, and executor robots become small robot records.
 * The IANA time zone and the calendar flag are derived from copied values on each read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public sealed class WebhookProcessScheduleDto
    {
        public WebhookProcessScheduleDto(UiProcessSchedule schedule, StartProcessArgs startProcessArgs)
        {
            Id = schedule.Id;
            Name = schedule.Name;
            Enabled = schedule.Enabled;
            StartProcessCron = schedule.StartProcessCron;
            // Explicit start arguments take precedence; when args is null, the strategy is derived
            // from the schedule's stored value by StartProcessArgs.GetStartStrategy.
            StartStrategy = startProcessArgs?.Strategy ?? StartProcessArgs.GetStartStrategy(schedule.StartStrategy);
            StopStrategy = schedule.StopStrategy;
            ExternalJobKey = schedule.ExternalJobKey;
            ExternalJobKeyScheduler = schedule.ExternalJobKeyScheduler;
            TimeZoneId = schedule.TimeZoneId;
            CalendarId = schedule.CalendarId;
            InputArguments = RawJson.Create(schedule.InputArguments);

            // Without a release, EnvironmentId, EnvironmentName and Release stay null; without an
            // environment, the null-conditional operator makes EnvironmentId null rather than a
            // string.
            if (schedule.Release != null)
            {
                EnvironmentId = schedule.Release.Environment?.Id.ToString(CultureInfo.InvariantCulture);
                EnvironmentName = schedule.Release.Environment?.Name;
                Release = new SimpleReleaseEventDto
                {
                    Id = schedule.Release.Id,
                    Key = schedule.Release.Key.ToString(),
                    ProcessKey = schedule.Release.ProcessKey
                };
            }

            // Null when the schedule has no executor robots collection. ToArray materializes the
            // records now, and MachineName is null for a robot without a machine.
            ExecutorRobots = schedule.ExecutorRobots?.Select(x => new SimpleRobotEventDto
            {
                Id = x.Id,
                Name = x.Name,
                MachineName = x.Machine?.Name
            }).ToArray();
        }

        public long Id { get; }
        public string Name { get; }
        public bool Enabled { get; }
        public string EnvironmentId { get; }
        public string EnvironmentName { get; }
        public string StartProcessCron { get; }
        public StartStrategy StartStrategy { get; }
        public StopStrategy? StopStrategy { get; }
        public string ExternalJobKey { get; }
        public Guid? ExternalJobKeyScheduler { get; }
        public string TimeZoneId { get; }

        /// <summary>
        /// Converted from the Windows time zone id each time it is read.
        /// </summary>
        public string TimeZoneIana => WindowsTimeZoneHelper.WindowsToIana(TimeZoneId);

        /// <summary>
        /// True exactly when a calendar id is set: CalendarId 12 gives true, null gives false.
        /// </summary>
        [Obsolete("This parameter is obsolete. Please use calendarId instead.")]
        public bool UseCalendar => CalendarId != null;

        public long? CalendarId { get; }

        public SimpleReleaseEventDto Release { get; }
        public IEnumerable<SimpleRobotEventDto> ExecutorRobots { get; }
        public JValue InputArguments { get; }
    }
}
