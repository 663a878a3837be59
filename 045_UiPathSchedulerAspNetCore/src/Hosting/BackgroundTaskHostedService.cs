/*
 * Adapts one background task queue service to the host's IHostedService lifecycle, forwarding
 * start and stop, with their cancellation tokens, straight to the service.
 */
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Hosting;

using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.AspNetCore.Hosting
{
    public class BackgroundTaskHostedService<T> : IHostedService
               where T : IBackgroundTaskService
    {

        private readonly T _queueService;

        public BackgroundTaskHostedService(T queueService)
        {
            _queueService = queueService;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            return _queueService.StartAsync(cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return _queueService.StopAsync(cancellationToken);
        }
    }
}
