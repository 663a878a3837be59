/*
 * Builds log-friendly descriptions of a runnable service from its name and the host name. One
 * variant also includes the queue name and service instance id from a queue configuration.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Services;

namespace UiPath.Scheduler.Core.Extensions
{
    public static class BaseRunnableServiceExtensions
    {
        public static string GetBasicServiceInfo(this BaseRunnableService svc)
        {
            return $"{svc.ServiceName} (HostName={PlatformHelper.ServiceHostName})";
        }

        public static string GetServiceInfoForQueueConfig(this BaseRunnableService svc, IBackgroundTaskQueueConfig queueConfig)
        {
            // A null queueConfig leaves both fields empty in the text instead of throwing.
            return $"{svc.ServiceName} (QueueName={queueConfig?.QueueName}, HostName={PlatformHelper.ServiceHostName}, ServiceInstanceId={queueConfig?.ServiceInstanceID})";
        }
    }
}
