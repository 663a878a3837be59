/*
 * Runs each work item fire-and-forget on the thread pool and passes it the application-stopping
 * token, which is signalled when shutdown begins. Add returns at once, and nothing awaits or
 * tracks the started task. An exception thrown by the item is logged and then discarded.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Microsoft.Extensions.Hosting;

namespace UiPath.Orchestrator.Core.Interfaces
{
    public class DefaultBackgroundWorkQueue : IBackgroundWorkQueue
    {
        public DefaultBackgroundWorkQueue(ILogger logger, IApplicationLifetime appLifetime)
        {
            Logger = logger;
            ApplicationLifetime = appLifetime;
        }

        public IApplicationLifetime ApplicationLifetime { get; }
        public ILogger Logger { get; }

        public virtual void Add(Func<CancellationToken, Task> workItem)
        {
            Task.Run(async () =>
            {
                try
                {
                    await workItem.Invoke(ApplicationLifetime.ApplicationStopping);
                }
                catch (Exception ex)
                {
                    Logger.Error("Background work item failed to execute", ex);
                }
            });
        }
    }
}
