/*
 * System background job that starts AlertsManager's periodic error-mail send and passes the
 * resulting task to the base class's RunSafeAsyncOperation, labelled SendPeriodicErrorMail.
 */
using Abp.Dependency;
using UiPath.Core.Services.Alerts;

namespace UiPath.Core.BackgroundJobs.System
{
    public class SendPeriodicErrorMailAsync : BaseSystemJob, ITransientDependency
    {
        public AlertsManager AlertsManager { get; set; }

        public override void Execute(string args)
        {
            RunSafeAsyncOperation(AlertsManager.SendPeriodicErrorMailAsync(), "SendPeriodicErrorMail");
        }
    }
}
