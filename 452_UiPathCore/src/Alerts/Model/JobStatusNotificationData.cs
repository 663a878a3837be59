/*
 * Builds the alert for a job's state change, with State driving the result. Faulted gives
 * "failed", Error severity, the faulted title and a mail subject. Successful gives "succeeded",
 * Success severity and the succeeded title. Every other state reads as "started" with Info
 * severity. The target entity is the job with id JobId.
 */
using Abp.Domain.Entities;
using Abp.Notifications;
using UiPath.Core.Enums;
using UiPath.Core.Model;

namespace UiPath.Core.Alerts.Model
{
    public class JobStatusNotificationData : NotificationWithMessageData
    {
        public static string JobStartedKey = "Process.JobExecution.Started";
        public static string JobFaultedKey = "Process.JobExecution.Faulted";
        public static string JobSucceededKey = "Process.JobExecution.Succeeded";

        public long JobId { get; set; }

        public long? RobotId { get; set; }

        public string RobotName { get; set; }

        public string ProcessName { get; set; }

        public string Info { get; set; }

        public JobState State { get; set; }

        public override void CreateMessage()
        {
            // Any state other than Faulted or Successful is worded "started", including Pending,
            // Canceling and Canceled.
            var stateString = State == JobState.Faulted ? "failed" :
                State == JobState.Successful ? "succeeded" : "started";
            Message = $"#job for #process {ProcessName} on #robot {RobotName} {stateString}";
        }

        public override NotificationSeverity GetSeverity()
        {
            if (State == JobState.Faulted)
                return NotificationSeverity.Error;
            if (State == JobState.Successful)
                return NotificationSeverity.Success;
            return NotificationSeverity.Info;
        }

        public override string GetTitle()
        {
            // Unlike the message wording, only Running maps to the started key. Pending,
            // Canceling, Terminating and Canceled fall through to a null title.
            switch (State)
            {
                case JobState.Faulted:
                    return JobFaultedKey;
                case JobState.Successful:
                    return JobSucceededKey;
                case JobState.Running:
                    return JobStartedKey;
            }
            return null;
        }

        public override EntityIdentifier GetEntityIdentifier()
        {
            return new EntityIdentifier(typeof(UiJob), JobId);
        }

        public override string GetEmailSubject()
        {
            // Only faulted jobs get a subject. Faulted is also the only state here with Error
            // severity, the level at which UiNotificationDistributer sends mail.
            if (State == JobState.Faulted)
            {
                return Resources.Messages.Alert_JobFailedSubject;
            }
            return null;
        }

        public override string GetEmailBody()
        {
            return GetEmailBodyFromTemplate("JobStatus");
        }
    }
}
