/*
 * Drains the event buffer on a background task and, for each event, resolves its target webhooks,
 * runs interceptors and hands the webhooks to the request executor. Start clamps the configured
 * worker count and launches RunEventLoopAsync. Stop cancels the shared token source, WaitToStop
 * blocks until the loop ends, and Dispose cancels a running loop and releases the token source.
 * The loop takes one event at a time and posts it to an inner throttle that bounds how many
 * ProcessEventAsync calls run at once. One token cancels both the buffer Take and the outgoing
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using UiPath.Orchestrator.Webhooks.Dto;
using UiPath.Orchestrator.Webhooks.Interception;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// Default implementation of the webhook worker.
    /// </summary>
    internal sealed class DefaultWebhookWorker : IWebhookWorker
    {
        /// <summary>
        /// Limits concurrent event processing to _maxDop. With a limit of 1 nothing is tracked.
        /// Otherwise tasks are kept in _tasks, which only the sequential event loop touches, so the
        /// HashSet is used without locking.
        /// </summary>
        private class MaxDopWorker
        {
            private readonly int _maxDop;
            private readonly HashSet<Task> _tasks = new();

            public MaxDopWorker(int maxConcurrentTasks)
            {
                _maxDop = maxConcurrentTasks;
            }

            public Task PostAsync(WebhookEventDto e, Func<WebhookEventDto, Task> func)
            {
                // Returning func's task lets the loop's await make processing strictly one event
                // at a time.
                if (_maxDop == 1)
                {
                    return func(e);
                }

                return PostWithThrottleAsync(e, func);
            }

            /// <summary>
            /// Waits only for tasks still in the set; with a limit of 1 the set stays empty and
            /// this completes at once.
            /// </summary>
            public Task CompleteAsync()
            {
                return Task.WhenAll(_tasks);
            }

            private async Task PostWithThrottleAsync(WebhookEventDto e, Func<WebhookEventDto, Task> func)
            {
                //NOTE: this is a simplified version of MaxDOP throttle argorithm
                if (_tasks.Count >= _maxDop)
                {
                    // When the set is full, waits for any one task and then prunes every completed
                    // one. For example, with limit 4 and 4 running, the fifth event starts only
                    // after at least one finishes.
                    await Task.WhenAny(_tasks);
                    _tasks.RemoveWhere(x => x.IsCompleted);
                }

                // The task is added without being awaited, so PostAsync returns as soon as a slot
                // is free and func has reached its first await.
                _tasks.Add(func(e));
            }
        }

        private const int MinWorkers = 1;
        /// <summary>
        /// Upper bound for the worker count, e.g. 16 on an 8-processor machine.
        /// </summary>
        private static readonly int MaxWorkers = 2 * Environment.ProcessorCount;

        /// <summary>
        /// Shared by the event loop, the buffer Take and the outgoing requests; Stop and Dispose
        /// cancel it.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        private readonly ILogger _logger;
        private readonly IWebhookEventBuffer _eventBuffer;
        private readonly IWebhookRequestExecutor _httpCaller;
        private readonly IEventSubscribersStore _eventSubscribers;
        private readonly IWebhookEventInterceptorInvoker _filterInvoker;
        private readonly UiPathWebhooksConfig _cfg;

        /// <summary>
        /// Non-null marks a started worker; WaitToStop resets it to null only after the loop
        /// finishes normally.
        /// </summary>
        private Task _worker;
        /// <summary>
        /// Set by Start before the loop task is created, so RunEventLoopAsync always sees the
        /// clamped value.
        /// </summary>
        private int _maxConcurrentTasks;

        /// <summary>
        /// Creates a new instance of <see cref="DefaultWebhookWorker"/>.
        /// </summary>
        public DefaultWebhookWorker(
            IEventSubscribersStore eventSubscribers,
            IWebhookEventBuffer eventBuffer,
            IWebhookRequestExecutor httpCaller,
            IWebhookEventInterceptorInvoker filterInvoker,
            ILogger logger,
            UiPathWebhooksConfig cfg)
        {
            _cts = new CancellationTokenSource();
            _eventSubscribers = eventSubscribers;
            _eventBuffer = eventBuffer;
            _httpCaller = httpCaller;
            _filterInvoker = filterInvoker;
            _logger = logger;
            _cfg = cfg;
        }

        /// <inheritdoc/>
        public bool IsRunning { get; private set; }

        /// <inheritdoc/>
        public void Start()
        {
            if (_worker is not null)
            {
                throw new InvalidOperationException("Webhook worker already started");
            }

            // Clamps to [1, 2 × ProcessorCount]. For example, with 8 processors a configured 0
            // becomes 1 and 40 becomes 16, and each logs the warning below.
            _maxConcurrentTasks = Math.Max(MinWorkers, Math.Min(MaxWorkers, _cfg.MaxWorkerCount));

            if (_maxConcurrentTasks != _cfg.MaxWorkerCount)
            {
                _logger.WarnFormat("Invalid webhook worker count configuration: {0} is not in [{1}, {2}] range, adjusting to {3}",
                    _cfg.MaxWorkerCount, MinWorkers, MaxWorkers, _maxConcurrentTasks);
            }

            // Passing the token means a cancel before the task starts leaves it canceled without
            // running the loop. WaitToStop then catches the TaskCanceledException.
            _worker = Task.Run(RunEventLoopAsync, _cts.Token);
            IsRunning = true;
        }

        /// <inheritdoc/>
        public void Stop()
        {
            _logger.Debug("Stopping webhook worker");
            // Only signals cancellation; WaitToStop blocks until the loop has waited for in-flight
            // processing.
            _cts.Cancel();
        }

        /// <inheritdoc/>
        public void WaitToStop()
        {
            if (_worker is not null)
            {
                try
                {
                    // GetResult rethrows the loop's exception directly rather than wrapped in an
                    // AggregateException.
                    _worker.GetAwaiter().GetResult();
                    _worker = null;
                }
                catch (TaskCanceledException e)
                {
                    _logger.WarnFormat("Webhook worker event loop task was canceled", e);
                }
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Cancels only a loop that is still running before releasing the token source.
            if (_worker is not null && !_worker.IsCompleted)
            {
                _cts.Cancel();
            }

            _cts.Dispose();
        }

        private async Task RunEventLoopAsync()
        {
            _logger.Debug("Starting webhook worker event loop");

            var inner = new MaxDopWorker(_maxConcurrentTasks);

            while (!_cts.IsCancellationRequested)
            {
                try
                {
                    // Blocks a pool thread until an event arrives or the token is canceled;
                    // cancellation surfaces as OperationCanceledException.
                    var eventDto = _eventBuffer.Take(_cts.Token);
                    await inner.PostAsync(eventDto, ProcessEventAsync);
                }
                catch (OperationCanceledException)
                {
                    // A cancellation not caused by the worker's own token is ignored and the loop
                    // keeps taking events.
                    if (_cts.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }

            // We just use logging to ensure we do not miss any events.
            // The actual data format and amount may vary (event data), but the event count is important and well formatted.
            if (_eventBuffer.Count > 0)
            {
                _logger.WarnFormat(
                    "Webhook background worker is stopping with some events remaining in the queue: {0}",
                    _eventBuffer.Count);
            }

            // Waits for tracked in-flight processing before clearing IsRunning; events left in the
            // buffer are not processed.
            await inner.CompleteAsync();
            IsRunning = false;
        }

        /// <summary>
        /// Every exception is logged as a warning and swallowed, so one bad event does not end the
        /// loop.
        /// </summary>
        private async Task ProcessEventAsync(WebhookEventDto eventDto)
        {
            try
            {
                if (_logger.IsDebugEnabled)
                {
                    _logger.DebugFormat("'{0}' event dequeued, freshness: {1}", eventDto, DateTime.UtcNow - eventDto.Timestamp);
                }

                var ctx = new WebhookEventFilterContext();

                // Webhook target is predefined or resolved asynchronously (i.e. subscribers store)
                if (eventDto is ITargetedPayload p && p.Target is not null)
                {
                    // Targeted events skip both the subscriber lookup and the interceptors.
                    ctx.Webhooks = new[] { p.Target };
                }
                else
                {
                    // A missing TenantId is passed as its type's default value.
                    ctx.Webhooks = await _eventSubscribers.GetSubscribersAsync(eventDto.TenantId ?? default, eventDto.Type, eventDto.EventSourceId);

                    // Interceptors see the resolved list and may replace it or set Cancel, which
                    // drops the event without sending any request.
                    await _filterInvoker.InvokeInterceptorsAsync(eventDto, ctx);
                    if (ctx.Cancel)
                    {
                        return;
                    }
                }

                if (ctx.Webhooks.Any())
                {
                    if (_logger.IsDebugEnabled)
                    {
                        _logger.DebugFormat("'{0}' subscribed webhooks: {1}",
                            eventDto, string.Join(" | ", ctx.Webhooks.Select(x => x.Url)));
                    }

                    // The send task is not awaited, so processing ends once requests are
                    // dispatched and delivery time holds no throttle slot. The worker's token can
                    // still cancel the requests.
                    _ = _httpCaller.SendRequestsAsync(ctx.Webhooks, eventDto, _cts.Token);
                }
                else
                {
                    if (_logger.IsDebugEnabled)
                    {
                        _logger.DebugFormat("'{0}' event has no subscribed webhooks", eventDto);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.WarnFormat(ex, "Failed to process webhook '{0}' event: {1}", eventDto, ex.Message);
            }
        }
    }
}
