/*
 * Turns a ledger entry into a webhook event. It deserializes the entry's CustomData JSON into an
 * EventDto, stamps the id and time from the entry, and wraps the result with the caller's
 * telemetry. Each failure path inside the try records an unsuccessful outcome on that telemetry
 * before an exception leaves.
 */
using System;
using UiPath.WebhookService.Model;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using UiPath.WebhookService.Telemetry;
using DataAccess.Ledger.Model;

namespace UiPath.WebhookService.Domain
{
    internal class EventDtoProducer : IEventDtoProducer
    {
        private readonly ILogger<EventDtoProducer> _logger;

        public EventDtoProducer(ILogger<EventDtoProducer> logger)
        {
            _logger = logger;
        }
        
        public IEvent Create(UiLedger ledgerEntity, IEventTelemetry eventTelemetry)
        {
            if (ledgerEntity == null)
                throw new ArgumentNullException(nameof(ledgerEntity));
            
            if (eventTelemetry == null)
                throw new ArgumentNullException(nameof(eventTelemetry));
            
            // The entry's telemetry dictionary becomes the logging scope, so log lines below carry
            // its ids and state.
            using (_logger.BeginScope(ledgerEntity.Telemetry()))
            {
                try
                {
                    var dto = JsonConvert.DeserializeObject<EventDto>(ledgerEntity.CustomData);
                    // JSON that yields no object, such as a null literal, returns null rather than
                    // throwing.
                    if (dto == null)
                    {
                        throw new CouldNotCreateEventException(
                            EventCreationFailure.LedgerMessagePayloadEmpty,
                            ledgerEntity);
                    }

                    // The entry's id and creation time overwrite any values carried in the
                    // payload.
                    dto.EventId = ledgerEntity.LedgerId.ToString();
                    dto.Timestamp = ledgerEntity.CreationTime;
                    var whEvent = new WebhookEvent(dto, eventTelemetry);
                    eventTelemetry.RecordEventCreated();
                    _logger.LogInformation("Successfully created webhook event from Ledger entity.");
                    return whEvent;
                }
                catch (JsonReaderException)
                {
                    // The new exception is thrown from inside a catch block, so the catch clauses
                    // below never see it and it is not logged.
                    eventTelemetry.RecordEventProcessed(false, EventCreationFailure.LedgerMessagePayloadUnknown.ToString());
                    throw new CouldNotCreateEventException(EventCreationFailure.LedgerMessagePayloadUnknown,
                        ledgerEntity);
                }
                catch (CouldNotCreateEventException e)
                {
                    // Handles the empty-payload exception thrown above by logging it, recording it
                    // and rethrowing it unchanged.
                    _logger.LogError(e, e.Message);
                    eventTelemetry.RecordEventProcessed(false, e.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Unexpected exception in EventDtoProducer.Create");
                    eventTelemetry.RecordEventProcessed(false, ex.Message);
                    throw;
                }
            }
        }
    }
}
