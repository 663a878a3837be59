/*
 * Builds an event from a ledger entry, reporting outcomes to the supplied telemetry.
 */
using DataAccess.Ledger.Model;
using UiPath.WebhookService.Telemetry;

namespace UiPath.WebhookService.Domain
{
    public interface IEventDtoProducer
    {
        IEvent Create(UiLedger ledgerEntity, IEventTelemetry eventTelemetry);
    }
}
