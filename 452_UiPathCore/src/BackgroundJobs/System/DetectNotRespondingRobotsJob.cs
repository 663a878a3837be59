/*
 * A system job that runs AlertsManager.DetectNotRespondingRobotsAsync through the base helper,
 * which waits for it and logs either completion or the exception.
 */
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Threading;
using UiPath.Core.Services.Alerts;

namespace UiPath.Core.BackgroundJobs.System
{
    public class DetectNotRespondingRobotsJob : BaseSystemJob, ITransientDependency
    {
        public AlertsManager AlertsManager { get; set; }

        public override void Execute(string args)
        {
            RunSafeAsyncOperation(AlertsManager.DetectNotRespondingRobotsAsync(), "DetectNotRespondingRobots");
        }
    }
}
