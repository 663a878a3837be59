/*
 * Turns registered webhook events into stamped DTOs and appends them to a shared in-process
 * buffer. Both trigger methods run ShouldTrigger first, then TriggerInternal; TriggerAsync may
 * wait for the ambient unit of work to complete before buffering. A full buffer produces a
 * warning, rate-limited through _lastLogTime.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;

using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Castle.Core.Logging;
using System.Runtime.CompilerServices;

namespace UiPath.Orchestrator.Webhooks.Core
{
    public sealed class InMemoryWebhookEventBus : IWebhookEventBus
    {
        private readonly IWebhookEventBuffer _eventBuffer;
        private readonly IEventRegistry _eventRegistry;
        private readonly IUnitOfWorkManager _uowManager;
        private readonly IAbpSession _session;
        private readonly ILogger _logger;

        /// <summary>
        /// Tick count in milliseconds of the last buffer-full warning; it is touched only through
        /// Interlocked so that concurrent producers agree on who logs.
        /// </summary>
        private long _lastLogTime;

        public InMemoryWebhookEventBus(
            IUnitOfWorkManager uowManager,
            IAbpSession session,
            IWebhookEventBuffer eventBuffer,
            IEventRegistry eventRegistry,
            ILogger logger)
        {
            _uowManager = uowManager;
            _session = session;
            _eventBuffer = eventBuffer;
            _eventRegistry = eventRegistry;
            _logger = logger;
        }

        public Task TriggerImmediateAsync(IWebhookEvent webhookEvent)
        {
            if (ShouldTrigger(webhookEvent ?? throw new ArgumentNullException(nameof(webhookEvent)), out WebhookEventDto eventDto))
            {
                TriggerInternal(eventDto);
            }

            return Task.CompletedTask;
        }

        public Task TriggerAsync(IWebhookEvent webhookEvent)
        {
            if (ShouldTrigger(webhookEvent ?? throw new ArgumentNullException(nameof(webhookEvent)), out WebhookEventDto eventDto))
            {
                // The DTO is already built here, so its id, timestamp, tenant and user come from
                // the calling context even when buffering is deferred.
                IActiveUnitOfWork uow = _uowManager.Current;
                if (uow == null || uow.IsDisposed)
                {
                    TriggerInternal(eventDto);
                }
                else
                {
                    // The event is buffered only when the unit of work raises Completed.
                    uow.Completed += (o, e) =>
                    {
                        TriggerInternal(eventDto);
                    };
                }
            }

            return Task.CompletedTask;
        }

        private void TriggerInternal(WebhookEventDto e)
        {
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug($"{e} webhook event triggered");
            }

            // A false result from Append counts as a full buffer, and the event is not retried.
            if (!_eventBuffer.Append(e))
            {
                LogEventBufferFull(e);
            }
        }

        private bool ShouldTrigger(IWebhookEvent e, out WebhookEventDto dto)
        {
            // Unregistered event types return false and are skipped without logging.
            bool defined = _eventRegistry.IsDefined(e, out var eventName);
            if (!defined)
            {
                dto = null;
                return false;
            }

            dto = e.CreateEventDto(eventName);
            dto.Type = eventName;
            dto.EventId = Guid.NewGuid().ToString("n");
            dto.Timestamp = DateTime.UtcNow;
            // A tenant or user set by the event is kept; otherwise the session supplies it, and
            // the impersonator is preferred over the signed-in user.
            if (!dto.TenantId.HasValue)
            {
                dto.TenantId = _session.GetTenantId();
            }
            if (!dto.UserId.HasValue)
            {
                dto.UserId = _session.ImpersonatorUserId ?? _session.UserId;
            }
            return true;
        }

        private void LogEventBufferFull(WebhookEventDto e)
        {
            long now = Environment.TickCount64;
            long lastLog = Interlocked.Read(ref _lastLogTime);
            long distance = now - lastLog;

            // At most one warning per 60,000 ms. Example: last log at 10,000 and now 75,000 gives
            // a distance of 65,000, so this thread tries to claim the slot; if another thread has
            // already stored 74,000, prev is 74,000, the distance drops to 1,000 and the loop ends
            // without logging.
            while (distance > 60000)
            {
                // Try to claim lock.
                long prev = Interlocked.CompareExchange(ref _lastLogTime, now, lastLog);

                // Did we manage to enter?
                if (prev == lastLog)
                {
                    // The count is the buffer's running total of drops.
                    _logger.WarnFormat(CultureInfo.InvariantCulture, "{0} webhook event dropped: event buffer is full, total dropped event count: {1}", e, _eventBuffer.DroppedEventsCount);
                    return;
                }

                // Concurrency detected; try again.
                lastLog = prev;
                distance = now - lastLog;
            }
        }
    }
}
