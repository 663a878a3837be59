/*
 * Background worker that can be started and stopped and reports whether it is running.
 */
using Abp.Threading;
using Abp.Threading.BackgroundWorkers;

namespace UiPath.Orchestrator.Webhooks.Core
{
    public interface IWebhookWorker : IBackgroundWorker, IRunnable
    {
        bool IsRunning { get; }
    }
}
