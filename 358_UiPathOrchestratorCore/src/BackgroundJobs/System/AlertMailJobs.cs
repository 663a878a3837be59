using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Services.Alerts;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// Mails each user who may view alerts the alerts stored for them in the last day.
    /// </summary>
    public class SendDailyAlertMailJob : BaseSystemJob, ITransientDependency
    {
        public AlertMailsManager AlertMailsManager { get; set; }

        protected override Task ExecuteInternalAsync() => AlertMailsManager.SendDailyMailsAsync();
    }

    /// <summary>
    /// Mails each user who may view alerts the error alerts stored for them in the last period.
    /// </summary>
    public class SendPeriodicErrorMailAsync : BaseSystemJob, ITransientDependency
    {
        public AlertMailsManager AlertMailsManager { get; set; }

        protected override Task ExecuteInternalAsync() => AlertMailsManager.SendPeriodicErrorMailsAsync();
    }

    /// <summary>
    /// Mails the host's and the tenants' administrators when their licence is about to expire.
    /// </summary>
    public class SendLicenseExpirationAlertMailJob : BaseSystemJob, ITransientDependency
    {
        public AlertMailsManager AlertMailsManager { get; set; }

        protected override Task ExecuteInternalAsync() => AlertMailsManager.SendLicenseExpirationMailsAsync();
    }
}
