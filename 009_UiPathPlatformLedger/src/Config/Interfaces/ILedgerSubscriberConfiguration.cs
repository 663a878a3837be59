/*
 * Subscriber settings: a connection string, a new-connection flag, delivery and ack modes, a
 * context string, and a switch for the dead-letter queue.
 */
using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Config.Interfaces
{
    public interface ILedgerSubscriberConfiguration
    {
        string ConnectionString { get; set; }

        bool EstablishNewConnection { get; set; }
        LedgerSubscriberDeliveryType LedgerSubscriberDeliveryType { get; set; }
        LedgerSubscriberReliability LedgerSubscriberReliability { get; set; }

        string Context { get; set; }

        bool EnabledDeadLetterQueue { get; set; }
    }
}
