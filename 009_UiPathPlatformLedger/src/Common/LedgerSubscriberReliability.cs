/*
 * Subscriber ack modes, named no ack, ack on success and ack on delivery.
 */
namespace UiPath.Platform.Ledger.Common
{
    public enum LedgerSubscriberReliability
    {
        NoAck,
        AckOnSuccess,
        AckOnDelivery
    }
}
