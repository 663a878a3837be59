using Abp.Domain.Entities;
using Abp.Notifications;
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.Core.Alerts.Model
{
    /// <summary>
    /// Alert data for a schedule or system job that missed its start time; a ScheduleId of 0 marks a
    /// system job.
    /// </summary>
    public class BackgroundJobNotificationData : NotificationWithMessageData
    {
        public const string BackgroundJobMisfiredKey = "BackgroundJob.Execution.Misfired";

        public string ExternalJobId { get; set; }

        public long ScheduleId { get; set; }

        public string ScheduleName { get; set; }

        public string ReleaseName { get; set; }

        public override EntityIdentifier GetEntityIdentifier() => new EntityIdentifier(typeof(UiProcessSchedule), ScheduleId);

        public override string GetPermission() => "Schedules.View";

        public override NotificationSeverity GetSeverity() => NotificationSeverity.Warn;

        public override string GetTitle() => BackgroundJobMisfiredKey;
    }
}
