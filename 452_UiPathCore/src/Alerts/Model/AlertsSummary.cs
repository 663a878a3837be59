/*
 * Turns a dictionary of alert counts into fixed counters for robots, queue transactions and jobs,
 * and stamps the report window as the day ending when the object is built. The keys are the title
 * constants of the alert types, so a count stored under an alert's title lands in the matching
 * property.
 */
using Abp.Timing;
using System;
using System.Collections.Generic;

namespace UiPath.Core.Alerts.Model
{
    public class AlertsSummary
    {
        public int OnlineRobots { get; set; }

        public int OfflineRobots { get; set; }

        public int ApplicationExceptions { get; set; }

        public int BusinessExceptions { get; set; }

        public int FaultedJobs { get; set; }

        public int SucceededJobs { get; set; }

        public int StartedJobs { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public AlertsSummary(IReadOnlyDictionary<string, int> stats)
        {
            // A key missing from stats leaves its counter at zero. OfflineRobots reads only the
            // offline key, so counts under the not-responding title go into neither robot counter.
            OnlineRobots = stats.ContainsKey(RobotStatusNotification.RobotStatusAvailableKey) ? stats[RobotStatusNotification.RobotStatusAvailableKey] : 0;
            OfflineRobots = stats.ContainsKey(RobotStatusNotification.RobotStatusOfflineKey) ? stats[RobotStatusNotification.RobotStatusOfflineKey] : 0;
            ApplicationExceptions = stats.ContainsKey(QueueTransactionStatusNotificationData.QueueTransactionStatusFailedWithAplicationExceptionKey) ? stats[QueueTransactionStatusNotificationData.QueueTransactionStatusFailedWithAplicationExceptionKey] : 0;
            BusinessExceptions = stats.ContainsKey(QueueTransactionStatusNotificationData.QueueTransactionStatusFailedWithBusinessExceptionKey) ? stats[QueueTransactionStatusNotificationData.QueueTransactionStatusFailedWithBusinessExceptionKey] : 0;
            FaultedJobs = stats.ContainsKey(JobStatusNotificationData.JobFaultedKey) ? stats[JobStatusNotificationData.JobFaultedKey] : 0;
            SucceededJobs = stats.ContainsKey(JobStatusNotificationData.JobSucceededKey) ? stats[JobStatusNotificationData.JobSucceededKey] : 0;
            StartedJobs = stats.ContainsKey(JobStatusNotificationData.JobStartedKey) ? stats[JobStatusNotificationData.JobStartedKey] : 0;

            // EndDate comes from Abp's Clock.Now, so its kind follows the configured clock
            // provider. StartDate is one day earlier: an end of 10:00 gives a start of 10:00 on
            // the previous day.
            EndDate = Clock.Now;
            StartDate = EndDate.AddDays(-1);
        }
    }
}
