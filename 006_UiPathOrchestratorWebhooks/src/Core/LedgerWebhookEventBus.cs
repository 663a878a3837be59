/*
 * Turns webhook events into DTOs and writes them to the events ledger; TriggerAsync and
 * TriggerImmediateAsync behave the same. CreateEventDto asks the event registry for the event's
 * name and skips undefined events silently. Defined events get a fresh id and the current UTC
 * time, plus tenant and user from the session where the event left them unset.
 */
using System;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// Public webhook event bus implementation that writes events to ledger.
    /// </summary>
    public sealed class LedgerWebhookEventBus : IWebhookEventBus
    {
        private readonly IEventRegistry _eventRegistry;
        private readonly IAbpSession _session;
        private readonly IEventsLedgerProvider _ledger;

        /// <summary>
        /// Creates a new instance of <see cref="LedgerWebhookEventBus"/>.
        /// </summary>
        public LedgerWebhookEventBus(IAbpSession session, IEventRegistry eventRegistry, IEventsLedgerProvider ledger)
        {
            _session = session;
            _ledger = ledger;
            _eventRegistry = eventRegistry;
        }

        /// <inheritdoc/>
        public async Task TriggerAsync(IWebhookEvent e)
        {
            // Events in ledger are imediately available
            await TriggerImmediateAsync(e);
        }

        /// <inheritdoc/>
        public async Task TriggerImmediateAsync(IWebhookEvent e)
        {
            // A null event throws, while an event the registry does not define is skipped without
            // error.
            if (e is null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            var eventDto = CreateEventDto(e);
            if (eventDto is not null)
            {
                await TriggerInternalAsync(eventDto);
            }
        }

        private async Task TriggerInternalAsync(WebhookEventDto dto)
        {
            await _ledger.AddEventToLedgerAsync(dto);
        }

        private WebhookEventDto CreateEventDto(IWebhookEvent e)
        {
            if (!_eventRegistry.IsDefined(e, out var eventName))
            {
                return null;
            }

            // Fill with runtime properties
            var dto = e.CreateEventDto(eventName);
            dto.Type = eventName;
            // The "n" format yields 32 hex digits without hyphens.
            dto.EventId = Guid.NewGuid().ToString("n");
            dto.Timestamp = DateTime.UtcNow;
            dto.TenantId ??= _session.GetTenantId();
            // An impersonator's user id takes precedence over the session's own user.
            dto.UserId ??= _session.ImpersonatorUserId ?? _session.UserId;

            return dto;
        }
    }
}
