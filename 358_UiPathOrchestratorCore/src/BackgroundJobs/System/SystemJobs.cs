// The orchestrator's recurring system jobs, under the type names that the scheduler's stored job
// data names. Their work (licence usage statistics, robot heartbeats, reports, notifications,
// error-log purge, alert mails, queue item timeouts) belongs to services that are not in the
// sources: this assembly only gives the stored job data its types (the scheduler data migration
// maps the older type names to these). Run here, they say so.
using System;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    public abstract class UnavailableSystemJob : BaseSystemJob
    {
        protected override Task ExecuteInternalAsync() =>
            throw new NotSupportedException($"The work of {GetType().Name} is not part of this build.");
    }

    public class AggregateLicenseUsageStatsJob : UnavailableSystemJob { }

    public class DetectNotRespondingRobotsJob : UnavailableSystemJob { }

    public class GenerateReportsJob : UnavailableSystemJob { }

    public class NotificationDistributerJob : UnavailableSystemJob { }

    public class PurgeOldErrorLogsJob : UnavailableSystemJob { }

    public class SendDailyAlertMailJob : UnavailableSystemJob { }

    public class SendLicenseExpirationAlertMailJob : UnavailableSystemJob { }

    public class SendPeriodicErrorMailAsync : UnavailableSystemJob { }

    public class UpdateUncompletedItemsJob : UnavailableSystemJob { }
}
