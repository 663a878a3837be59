/*
 * Builds the alert raised when a background job misfires. A nonzero ScheduleId marks a process
 * schedule and puts the schedule id and release name into the message, subject and ScheduleInfo.
 * Zero marks a system job, which gets generic wording. The severity is always Warn and the title
 * is always the misfire key.
 */
using Abp.Domain.Entities;
using Abp.Notifications;
using UiPath.Core.Model;

namespace UiPath.Core.Alerts.Model
{
    public class BackgroundJobNotificationData : NotificationWithMessageData
    {
        public static string BackgroundJobMisfiredKey = "BackgroundJob.Execution.Misfired";

        public string ExternalJobId { get; set; }

        public long ScheduleId { get; set; }

        public string ReleaseName { get; set; }

        /// <summary>
        /// Computed on each read: ScheduleId 7 with ReleaseName "Invoices" gives "Schedule [7] for
        /// process Invoices", and ScheduleId 0 gives "N/A".
        /// </summary>
        public string ScheduleInfo
        {
            get {
                if (IsScheduleAlert)
                    return $"Schedule [{ScheduleId}] for process {ReleaseName}";
                else
                    return "N/A";
            }
        }

        private bool IsScheduleAlert => this.ScheduleId != 0;

        public override void CreateMessage()
        {
            Message = IsScheduleAlert ? $"#schedule {ScheduleId} for #process {ReleaseName} could not start" : "System schedule could not start";
        }

        public override string GetEmailBody()
        {
            return GetEmailBodyFromTemplate("BackgroundJobMisfire");
        }

        public override string GetEmailSubject()
        {
            return IsScheduleAlert ? Resources.Messages.Alert_ScheduleMisfired : Resources.Messages.Alert_BackgroundJobMisfired;
        }

        /// <summary>
        /// This returns a schedule identifier even for a system job, and in that case the id is 0.
        /// </summary>
        public override EntityIdentifier GetEntityIdentifier()
        {
            return new EntityIdentifier(typeof(UiProcessSchedule), ScheduleId);
        }

        public override NotificationSeverity GetSeverity()
        {
            return NotificationSeverity.Warn;
        }

        public override string GetTitle()
        {
            return BackgroundJobMisfiredKey;
        }
    }
}
