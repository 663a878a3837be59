using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.WebhookService.Domain;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
    public sealed class DefaultWebhookWorker : IWebhookWorker, IHostedService, IDisposable
    {
        private const int MinWorkers = 1;

        /// <summary>
        /// Upper bound on configured concurrency, e.g. 16 on an 8-core machine.
        /// </summary>
        private static readonly int MaxWorkers = 2 * Environment.ProcessorCount;

        private readonly CancellationTokenSource _cts;
        private readonly ILogger<DefaultWebhookWorker> _logger;
        private readonly IWebhookEventBuffer _eventBuffer;
        private readonly IWebhookRequestExecutor _httpCaller;
        private readonly IEventSubscribersStore _eventSubscribers;
        private readonly WebhookServiceConfig _cfg;

        private Task _worker;
        private int _maxConcurrentTasks;

        public DefaultWebhookWorker(IEventSubscribersStore eventSubscribers, IWebhookEventBuffer eventBuffer, IWebhookRequestExecutor httpCaller, ILogger<DefaultWebhookWorker> logger, IOptions<WebhookServiceConfig> settings)
        {
            _cfg = settings?.Value ?? throw new ArgumentNullException(nameof(settings));
            _cts = new CancellationTokenSource();
            _eventSubscribers = eventSubscribers;
            _eventBuffer = eventBuffer;
            _httpCaller = httpCaller;
            _logger = logger;
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Only one start per instance; a second call throws even after stopping, since _worker is
        /// cleared only by WaitToStop.
        /// </summary>
        public Task StartAsync(CancellationToken ct)
        {
            if (_worker != null)
            {
                throw new InvalidOperationException("Webhook worker already started");
            }

            // Clamps the configured count into [1, MaxWorkers]; e.g. 0 becomes 1 and 100 becomes
            // 16 on 8 cores.
            _maxConcurrentTasks = Math.Max(MinWorkers, Math.Min(MaxWorkers, _cfg.MaxWorkerCount));
            if (_maxConcurrentTasks != _cfg.MaxWorkerCount)
            {
                _logger.LogWarning("Invalid webhook worker count configuration: {0} is not in [{1}, {2}] range, adjusting to {3}",
                    _cfg.MaxWorkerCount, MinWorkers, MaxWorkers, _maxConcurrentTasks);
            }

            // The loop runs on the thread pool; StartAsync returns without waiting for it.
            _worker = Task.Run(RunEventLoopAsync, _cts.Token);
            IsRunning = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only signals cancellation; waiting for the loop is left to WaitToStop.
        /// </summary>
        public Task StopAsync(CancellationToken ct)
        {
            _logger.LogDebug("Stopping webhook worker");
            _cts.Cancel();
            return Task.CompletedTask;
        }

        public void WaitToStop()
        {
            if (_worker != null)
            {
                // We are not indefinitely awaiting the task to finish up
                // The host is expected to stop this within the configured
                // IHostOptions.ShutdownTimeout after the cancellation token is canceled
                try
                {
                    _worker.GetAwaiter().GetResult();
                    // Cleared only after a clean finish, so a canceled loop still counts as
                    // started.
                    _worker = null;
                }
                catch (TaskCanceledException tcex)
                {
                    _logger.LogWarning("Webhook worker event loop task was canceled", tcex);
                }
            }
        }

        public void Dispose()
        {
            if (_worker != null && !_worker.IsCompleted)
            {
                _cts.Cancel();
            }

            _cts.Dispose();
        }

        private async Task RunEventLoopAsync()
        {
            _logger.LogInformation("Starting webhook worker event loop");
            // Created per loop so the set of running tasks ends with it.
            var maxDopWorker = new MaxDopWorker(_maxConcurrentTasks);

            while (!_cts.IsCancellationRequested)
            {
                try
                {
                    // Blocks the loop until an event arrives or cancellation throws
                    // OperationCanceledException.
                    var webhookEvent = _eventBuffer.Take(_cts.Token);
                    webhookEvent.Start();

                    // Awaiting here is what applies back-pressure: with the limit reached, no new
                    // event is taken until one finishes.
                    await maxDopWorker.PostAsync(webhookEvent, ProcessEventAsync);
                }
                catch (OperationCanceledException)
                {
                    // Return without processing the pending events in the queue
                    // This is quite a gamble because the "remaining" messages might be legitimate
                    // However, as of now there is no possibility to graciously resume the queue
                    // from another process, so we do our best to terminate properly

                    if (_cts.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }

            // Events still buffered at shutdown are only logged, never processed.
            if (_eventBuffer.Count > 0)
            {
                _logger.LogWarning("Webhook background worker is stopping with some events remaining in the queue: {count}", _eventBuffer.Count);
            }

            // Waits for events already dispatched before marking the worker stopped.
            await maxDopWorker.CompleteAsync();

            // Each sender should take care of timeouts; we don't guarantee to reprocess the events in the queue, since there is no *distributed* dedupe mechanism
            // if there was authorative source, then an option would had been to query for events since last start
            // but for now, there would be no real way to catch up anyway unless some side-channel(s) (if any) can handle the "does not (immediately) exist" issue
            IsRunning = false;
        }

        private async Task ProcessEventAsync(IEvent webhookEvent)
        {
            var e = webhookEvent.Payload;

            // Alternative would be to check immediately available buffer below
            if (_cts.IsCancellationRequested)
            {
                _logger.LogInformation("Event not processed due to cancellation");
                return;
            }

            using (_logger.BeginScope(webhookEvent.Telemetry))
            {
                try
                {
                    _logger.LogTrace("Event dequeued");
                    // A payload that names its own target skips the subscriber lookup.
                    var subscribers = (e is ITargetedPayload tp && tp.Target != null)
                        ? new[] { tp.Target }
                        : await _eventSubscribers.GetSubscribersAsync(e.TenantId.Value, e.Type, e.EventSourceId, _cts.Token);

                    if (subscribers.Any())
                    {
                        _logger.LogDebug("Subscribed webhooks for event: {Urls}", string.Join(" | ", subscribers.Select(x => x.Url)));
                        // Not awaited, so the event's completion is left to the request executor.
                        _httpCaller.SendRequestsAsync(subscribers, webhookEvent, _cts.Token);
                        // No wait here, but also should not continue according to contract to the rest of the event processing
                        // Presumptive leak on shutdown
                    }
                    else
                    {
                        webhookEvent.Complete();
                        _logger.LogDebug("Event has no subscribed webhooks");
                    }
                }
                catch (Exception ex)
                {
                    // Any lookup error fails the event instead of ending the loop.
                    webhookEvent.Fail(ex.Message);
                    _logger.LogError(ex, "Failed to process event");
                }
            }
        }

        private class MaxDopWorker
        {
            private readonly int _maxDop;
            private readonly HashSet<Task> _tasks = new HashSet<Task>();

            public MaxDopWorker(int maxConcurrentTasks)
            {
                _maxDop = maxConcurrentTasks;
            }

            public Task PostAsync(IEvent e, Func<IEvent, Task> func)
            {
                // With a limit of 1 the call is awaited directly, so events run strictly one at a
                // time.
                return _maxDop == 1 ? func(e) : PostWithThrottleAsync(e, func);
            }

            public Task CompleteAsync()
            {
                return Task.WhenAll(_tasks);
            }

            private async Task PostWithThrottleAsync(IEvent e, Func<IEvent, Task> func)
            {
                // At the limit, waits for any task and then removes every completed one, which
                // frees at least one slot.
                if (_tasks.Count >= _maxDop)
                {
                    // WhenAny does not throw on a faulted task, so a failure never stops the loop.
                    await Task.WhenAny(_tasks);
                    _tasks.RemoveWhere(x => x.IsCompleted);
                }

                // Not thread-safe; this is only correct because the loop posts one event at a
                // time.
                _tasks.Add(func(e));
            }
        }
    }
}
