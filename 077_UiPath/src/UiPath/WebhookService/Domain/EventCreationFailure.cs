/*
 * Reasons event creation from a ledger entry failed; names become exception messages.
 */
namespace UiPath.WebhookService.Domain
{
    internal enum EventCreationFailure
    {
        LedgerStateNotSupported,
        LedgerEntityNotSupported,
        LedgerMessagePayloadEmpty,
        LedgerMessagePayloadUnknown
    }
}
